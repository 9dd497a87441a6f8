/*
 * Writes the in-memory values of the three settings singletons back to PluginSettingsKeeper under
 * the keys their loaders read.
 */
using RadeonProRender.Utilities;

namespace RadeonProRender.Models.Settings
{
  /// <summary>
  /// Saves the settings instances back into the plugin settings.
  /// </summary>
  internal class PluginSettingsUpdater
  {
    public void UpdateSettings()
    {
      var rprViewerSettings = RprViewerSettings.Instance;
      // The key is "UsdViewerPath", not the property name RprViewerPath. It must match the key
      // RprViewerSettings reads, or a saved path would not come back.
      PluginSettingsKeeper.ChangeValue( "UsdViewerPath", rprViewerSettings.RprViewerPath );
      // nameof yields only the member name, here "IsRprViewerCmdShow", which is the same key the
      // loader passes.
      PluginSettingsKeeper.ChangeValue( nameof( rprViewerSettings.IsRprViewerCmdShow ), rprViewerSettings.IsRprViewerCmdShow );

      var lightingSettings = LightingSettings.Instance;
      PluginSettingsKeeper.ChangeValue( nameof( lightingSettings.UseEnvLight ), lightingSettings.UseEnvLight );
      PluginSettingsKeeper.ChangeValue( nameof( lightingSettings.UseHdrImage ), lightingSettings.UseHdrImage );
      PluginSettingsKeeper.ChangeValue( nameof( lightingSettings.UseStaticLights ), lightingSettings.UseStaticLights );
      PluginSettingsKeeper.ChangeValue( nameof( lightingSettings.UseCameraLights ), lightingSettings.UseCameraLights );

      var convertDataSettings = ConvertDataSettings.Instance;
      PluginSettingsKeeper.ChangeValue( nameof( convertDataSettings.UsdDataFormat ), convertDataSettings.UsdDataFormat );
      PluginSettingsKeeper.ChangeValue( nameof( convertDataSettings.IpcDataFormat ), convertDataSettings.IpcDataFormat );
    }
  }
}
