/*
 * Holds the lighting switches that conversions read through ILightsParameters. They are loaded
 * once from the plugin settings.
 */
using RadeonProRender.Utilities;
using UsdDataConverter.Interfaces;

namespace RadeonProRender.Models.Settings
{
  /// <summary>
  /// Which lights the conversion writes; one instance, loaded from the plugin settings.
  /// </summary>
  internal class LightingSettings : ILightsParameters
  {
    /// <summary>
    /// Filled when the class is first used. Later changes stay in memory until
    /// PluginSettingsUpdater writes them back.
    /// </summary>
    public static LightingSettings Instance { get; } = new LightingSettings
    {
      UseStaticLights = PluginSettingsKeeper.GetValue< bool >( nameof( UseStaticLights ) ),
      UseCameraLights = PluginSettingsKeeper.GetValue< bool >( nameof( UseCameraLights ) ),
      UseEnvLight = PluginSettingsKeeper.GetValue< bool >( nameof( UseEnvLight ) ),
      UseHdrImage = PluginSettingsKeeper.GetValue< bool >( nameof( UseHdrImage ) )
    };

    public bool UseStaticLights { get; set; }
    public bool UseCameraLights { get; set; }
    public bool UseEnvLight { get; set; }
    public bool UseHdrImage { get; set; }
  }
}
