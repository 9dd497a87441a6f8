/*
 * Exports the active assembly to USD files. It takes the assembly from SceneConversion.GetAssembly
 * and asks the user for a folder. It then converts the assembly to file output and writes it
 * there.
 */
using System.IO;
using System.Windows.Forms;
using Inventor;
using RadeonProRender.Interfaces;
using RadeonProRender.Utilities;

namespace RadeonProRender.Models.Actions
{
  /// <summary>
  /// The .usd button: exports the active assembly as USD files into a folder the user picks.
  /// </summary>
  internal class UsdConverterAction : IButtonAction
  {
    public bool ButtonAction( Inventor.Application inventorApp, NameValueMap context )
    {
      var assembly = SceneConversion.GetAssembly( inventorApp );
      if( assembly == null )
      {
        return false;
      }

      using( var folderDialog = new FolderBrowserDialog() )
      {
        // The dialog starts in the folder of the active document's file.
        folderDialog.SelectedPath =
          Path.GetDirectoryName( InventorAssemblyUtils.GetDocumentFullFileName( inventorApp ) );
        // A cancelled dialog returns false through the short-circuit, before any conversion runs.
        return folderDialog.ShowDialog() == DialogResult.OK &&
               Export( inventorApp, assembly, folderDialog.SelectedPath );
      }
    }

    public static bool Export( Inventor.Application inventorApp, AssemblyDocument assembly, string folder )
    {
      // File output with no TCP address; the handler is disposed once Export returns, whether or
      // not it succeeded.
      using( var sceneHandler = SceneConversion.Convert( new ConvertParameters( inventorApp, assembly, true ) ) )
      {
        return sceneHandler.Export( folder );
      }
    }
  }
}
