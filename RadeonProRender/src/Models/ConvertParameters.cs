/*
 * Collects what one conversion needs. The caller supplies the application, the assembly, the
 * output mode and the address. The formats, the lights and the material library come from the
 * shared settings instances and constants.
 */
using Inventor;
using RadeonProRender.Models.Settings;
using RadeonProRender.Utilities;
using UsdDataConverter.Interfaces;

namespace RadeonProRender.Models
{
  /// <summary>
  /// What one conversion of the active assembly needs, with the formats and lights from the
  /// settings.
  /// </summary>
  internal class ConvertParameters : IConvertParameters
  {
    public ConvertParameters( Application application, AssemblyDocument assemblyDocument,
      bool exportToFile, string tcpAddress = null )
    {
      Application = application;
      AssemblyDocument = assemblyDocument;
      ExportToFile = exportToFile;
      // Null for a file export; only the viewer passes an address.
      TcpAddress = tcpAddress;
      // Taken from the application's active document when the object is built, not from
      // assemblyDocument.
      RootAssemblyFilename = InventorAssemblyUtils.GetDocumentFullFileName( application );
    }

    public Application Application { get; }
    public AssemblyDocument AssemblyDocument { get; }
    /// <summary>
    /// Returns the shared instance on each read, so edits made to it in the settings dialog reach
    /// later conversions.
    /// </summary>
    public IConvertDataParameters ConverterDataParameters => ConvertDataSettings.Instance;
    public ILightsParameters LightsParameters => LightingSettings.Instance;
    public string RootAssemblyFilename { get; }
    public string MatLibPath => Constants.MaterialLibraryPath;
    public string TcpAddress { get; }
    public bool ExportToFile { get; }
  }
}
