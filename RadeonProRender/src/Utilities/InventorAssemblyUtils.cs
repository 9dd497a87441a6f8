/*
 * Helpers that turn Inventor's active document into an assembly, open assemblies in express mode,
 * build button definitions with icons that match the theme, and find a file path for the active
 * document. GetRootAssembly, WrapPartDocument and ConstructButtonDefinition catch their errors,
 * log them, show them in a message box and return what they had built so far, which is often null.
 * Callers must check the result for null rather than catch exceptions. The class keeps no state
 * apart from its logger.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Inventor;
using NLog;
using RadeonProRender.Enums;
using RadeonProRender.Interfaces;
using RadeonProRender.Properties;
using stdole;

namespace RadeonProRender.Utilities
{
  internal static class InventorAssemblyUtils
  {
    #region Private class

    /// <summary>
    /// Derives from AxHost only to reach its protected static picture conversion. The private
    /// constructor keeps it from being created, so Convert is the only way in.
    /// </summary>
    private class ImageConverter : AxHost
    {
      private ImageConverter() : base( null )
      {
      }

      public static IPictureDisp Convert( System.Drawing.Image image )
      {
        // Returns the picture the way Inventor button definitions expect their icons. Mono has no
        // COM/ActiveX support: there the buttons are made without icons.
        try
        {
          return ( IPictureDisp )GetIPictureDispFromPicture( image );
        }
        catch( NotImplementedException )
        {
          return null;
        }
      }
    }

    #endregion

    /// <summary>
    /// Static logger instance.
    /// </summary>
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public static AssemblyDocument GetRootAssembly(
      Inventor.Application inventorApplication )
    {
      AssemblyDocument assemblyDocument = null;
      // ActiveDocument is null when no document is open, which matches no case and gives null.
      _Document document = inventorApplication.ActiveDocument;

      try
      {
        // Only assembly and part documents give a result. Drawings, presentations and any other
        // type match no case and return null.
        switch( document?.DocumentType )
        {
          case DocumentTypeEnum.kAssemblyDocumentObject:
            assemblyDocument = ( AssemblyDocument )document;
            break;
          case DocumentTypeEnum.kPartDocumentObject:
            // A part is placed into a new assembly so callers get an AssemblyDocument for both
            // document types. The active view is then updated after that visible assembly was
            // created.
            assemblyDocument = WrapPartDocument(
              inventorApplication,
              ( ( PartDocument )document ).ComponentDefinition );
            inventorApplication.ActiveView.Update();
            break;
        }
      }
      catch( COMException comException )
      {
        // After a COM failure the method still returns whatever was assigned before it. That is
        // null when the cast or the wrap failed, and an assembly when only the view update failed.
        Logger.Error( comException,
          "Problem with constuct the AssemblyDocument" );
        MessageBox.Show( comException.Message );
      }

      return assemblyDocument;
    }

    /// <summary>
    /// Opens the file in express mode and returns whether cached graphics made that possible. When
    /// the file has no express cache, it is first opened in full, saved and closed, and the express
    /// open follows either way. On false, the out parameter holds a document that is already
    /// closed.
    /// </summary>
    public static bool OpenAssemblyInExpressMode(
      string assemblyFileName,
      Inventor.Application inventorApplication,
      out AssemblyDocument assembly
    )
    {
      if( inventorApplication.FileManager.GetExpressGraphicsStatus(
           assemblyFileName ) ==
          CachedGraphicsOptionsEnum.kCachedGraphicsNotFoundForExpress )
      {
        var tempAssembly =
          inventorApplication.Documents.Open( assemblyFileName, true ) as
            AssemblyDocument;
        tempAssembly?.Save();
        tempAssembly?.Close();
      }

      NameValueMap options = inventorApplication.TransientObjects
        .CreateNameValueMap();
      // This option asks Inventor to open the file in express mode rather than in full mode.
      options.Add( "ExpressModeBehavior", "OpenExpress" );

      assembly =
        ( AssemblyDocument )inventorApplication.Documents.OpenWithOptions(
          assemblyFileName, options, true );


      // The second check catches files that still have no express cache after the full save. The
      // user is told how to enable it, and the document is closed.
      if( assembly.CachedGraphicsStatus ==
          CachedGraphicsOptionsEnum
            .kCachedGraphicsNotFoundForExpress ) // Check whether is a cached graphics to use.
      {
        var textMessage = new StringBuilder();
        textMessage.AppendLine(
          @"No cached graphics to use, please save the cached graphics for the document:" );
        textMessage.AppendLine(
          @"Tools -> Application Options -> Assembly -> Enable Expression mode workflow." );
        textMessage.AppendLine(
          @"And save the assembly again. File: " + assemblyFileName );

        MessageBox.Show( textMessage.ToString() );
        assembly.Close();
        return false;
      }

      return true;
    }

    private static AssemblyDocument WrapPartDocument(
      Inventor.Application inventorApplication,
      ComponentDefinition componentDefinition )
    {
      Inventor.AssemblyDocument assemblyDocument = null;

      try
      {
        // Creates a new visible assembly and places the part's definition once with a new
        // transient matrix, which is the identity, so the part keeps its own coordinates.
        assemblyDocument =
          ( Inventor.AssemblyDocument )inventorApplication.Documents.Add(
            DocumentTypeEnum.kAssemblyDocumentObject, "", true );
        assemblyDocument.ComponentDefinition.Occurrences
          .AddByComponentDefinition( componentDefinition,
            inventorApplication
              .TransientGeometry.CreateMatrix() );
      }
      catch( COMException comException )
      {
        // If the failure came after the assembly was created, that assembly is still returned,
        // possibly with no occurrence in it.
        Logger.Error( comException, "Problem with wrapping a PartDocument to the AssemblyDocument" );
        MessageBox.Show( comException.Message );
      }

      return assemblyDocument;
    }

    public static ButtonDefinition ConstructButtonDefinition(
      IButtonDescription buttonDescription, string clientId,
      CommandTypesEnum cmdType,
      ButtonDisplayEnum buttonDisplayType,
      Inventor.Application inventorApplication )
    {
      ButtonDefinition buttonDefinition = null;

      try
      {
        // Any theme name other than DarkTheme picks the light icons.
        ActiveTheme inventorTheme =
          inventorApplication.ThemeManager.ActiveTheme.Name == "DarkTheme"
            ? ActiveTheme.Dark
            : ActiveTheme.Light;
        IPictureDisp largeIconPicture =
          ImageConverter.Convert( buttonDescription.GetLargeImage(
            inventorTheme ) );
        IPictureDisp standardIconPicture =
          ImageConverter.Convert( buttonDescription.GetStandardImage(
            inventorTheme ) );

        // The pictures can be null where conversion is not supported, and the definition is then
        // created without icons.
        buttonDefinition =
          inventorApplication.CommandManager.ControlDefinitions
            .AddButtonDefinition(
              buttonDescription.Name,
              buttonDescription.InternalName,
              cmdType,
              clientId,
              buttonDescription.Description,
              buttonDescription
                .ToolTip,
              standardIconPicture,
              largeIconPicture,
              buttonDisplayType );
      }
      catch( Exception exception )
      {
        // After logging, the method returns null, so the caller has to handle a missing
        // definition.
        Logger.Error( exception,
          "Problem to init '" + buttonDescription.Name + "' button" );
        MessageBox.Show( exception.ToString() );
      }

      return buttonDefinition;
    }

    /// <summary>
    /// Return full file name for the active document, even if the document is just created.
    /// </summary>
    /// <param name="inventorApplication">Link to the active Inventor application</param>
    /// <returns>FullFileName, if this is not created document, otherwise return temp file name</returns>
    public static string GetDocumentFullFileName(
      Inventor.Application inventorApplication )
    {
      string documentPath =
        inventorApplication.ActiveDocument.FullFileName; // Get path to assembly document
      // An unsaved document has no file name. In that case GetTempFileName creates a new empty
      // file with a unique name on each call, so repeated calls give different paths.
      if( !String.IsNullOrEmpty( documentPath ) )
      {
        // Document is already have name, return it.
        return documentPath;
      }
      else
      {
        //If the FullFileName property is empty return path to temp file
        return System.IO.Path.GetTempFileName();
      }
    }
  }
}
