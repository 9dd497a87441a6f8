using System.Windows.Forms;
using Inventor;
using InventorDataParser;
using InventorDataParser_v27;
using RadeonProRender.Properties;
using RadeonProRender.Utilities;
using RadeonProRender.ViewModels;
using UsdDataConverter;

namespace RadeonProRender.Models.Actions
{
  /// <summary>
  /// The steps that the export and the viewer share: the assembly to convert, and its conversion
  /// into a scene handler with filled sections.
  /// </summary>
  internal static class SceneConversion
  {
    /// <summary>
    /// The active assembly (a part is put into a new one); a saved assembly not open in express
    /// mode is reopened in it, after telling the user. Null when there is nothing to convert.
    /// </summary>
    public static AssemblyDocument GetAssembly( Inventor.Application inventorApp )
    {
      var assembly = InventorAssemblyUtils.GetRootAssembly( inventorApp );
      if( assembly == null || string.IsNullOrEmpty( assembly.FullFileName ) || assembly.IsOpenExpress )
      {
        return assembly;
      }

      MessageBox.Show( Resources.AssemblyReopenInExpressMode );
      return InventorAssemblyUtils.OpenAssemblyInExpressMode( assembly.FullFileName, inventorApp, out assembly )
        ? assembly
        : null;
    }

    public static SceneHandler Convert( ConvertParameters parameters )
    {
      var assemblyParserBuilder = new AssemblyParserBuilder();
      if( parameters.Application.SoftwareVersion.Major >= Constants.INVENTOR_2023_MAJOR_VERSION )
      {
        assemblyParserBuilder.SetMaterialXParser(
          new InventorMaterialXParser( Constants.MaterialLibraryPath ).ExtractMaterialX );
      }

      var dataParser = new InventorDataParserBuilder()
        .SetAssemblyParser( assemblyParserBuilder.Build() )
        .Build();
      var sceneHandler = SceneHandlerBuilder.BuildHandler( parameters, dataParser );
      sceneHandler.FillSections( new ProgressBarPopup() );
      return sceneHandler;
    }
  }
}
