/*
 * Gathers the shared lighting, viewer and conversion settings instances for the settings window,
 * which reaches them through IPluginSettings. It also opens the plugin's log folder in Explorer.
 */
using System.Diagnostics;
using NLog;
using RadeonProRender.Interfaces;
using RadeonProRender.Models.Settings;

namespace RadeonProRender.ViewModels
{
  internal sealed class
    SettingsMenuViewModel : PluginSettingsUpdater, IPluginSettings
  {
    public SettingsMenuViewModel()
    {
      this.LightingSettings = LightingSettings.Instance;
      this.RprViewerSettings = RprViewerSettings.Instance;
      this.DataConvertSettings = ConvertDataSettings.Instance;
    }

    public LightingSettings LightingSettings { get; }
    public RprViewerSettings RprViewerSettings { get; }
    public ConvertDataSettings DataConvertSettings { get; }


    public void OpenLogDirectory()
    {
      Process.Start( "explorer.exe", Constants.LogDirectoryPath );
    }
  }
}
