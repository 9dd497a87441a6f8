using RadeonProRender.Utilities;
using UsdDataConverter.Interfaces;

namespace RadeonProRender.Models.Settings
{
  /// <summary>
  /// USD data formats of the file export and of the viewer stream; one instance, loaded from the
  /// plugin settings.
  /// </summary>
  internal class ConvertDataSettings : IConvertDataParameters
  {
    public static ConvertDataSettings Instance { get; } = new ConvertDataSettings
    {
      IpcDataFormat = PluginSettingsKeeper.GetValue< int >( nameof( IpcDataFormat ) ),
      UsdDataFormat = PluginSettingsKeeper.GetValue< int >( nameof( UsdDataFormat ) )
    };

    public int IpcDataFormat { get; set; }
    public int UsdDataFormat { get; set; }
  }
}
