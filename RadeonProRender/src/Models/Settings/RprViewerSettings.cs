using RadeonProRender.Utilities;

namespace RadeonProRender.Models.Settings
{
  /// <summary>
  /// The USD viewer to start and whether its command window shows; one instance, loaded from the
  /// plugin settings.
  /// </summary>
  internal class RprViewerSettings
  {
    public static RprViewerSettings Instance { get; } = new RprViewerSettings
    {
      RprViewerPath = PluginSettingsKeeper.GetValue< string >( "UsdViewerPath" ),
      IsRprViewerCmdShow = PluginSettingsKeeper.GetValue< bool >( nameof( IsRprViewerCmdShow ) )
    };

    public string RprViewerPath { get; set; }
    public bool IsRprViewerCmdShow { get; set; }
  }
}
