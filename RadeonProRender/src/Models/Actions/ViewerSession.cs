/*
 * Subscribes to Inventor's document-change and command-end events and to the viewer's Exited
 * event. The two event handlers and Stop share _sceneHandler, always under _lock. Stop
 * unsubscribes first, then disposes and clears the handler, so any event still in flight finds
 * null and does nothing.
 */
using System.Diagnostics;
using Inventor;
using NLog;
using UsdDataConverter;
using UsdDataConverter.Models.InventorData;

namespace RadeonProRender.Models.Actions
{
  /// <summary>
  /// Keeps a running viewer in step with Inventor: a changed document of the session updates the
  /// geometry, a finished (view) command updates lights and camera. When the viewer exits, the
  /// session stops listening and disposes its scene handler.
  /// </summary>
  internal class ViewerSession
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly Inventor.Application _inventorApplication;

    /// <summary>
    /// Exited is raised on a thread-pool thread, so disposal can race with the Inventor event
    /// handlers without this lock.
    /// </summary>
    private readonly object _lock = new object();

    private SceneHandler _sceneHandler;

    public ViewerSession( Inventor.Application inventorApplication, SceneHandler sceneHandler, Process viewer )
    {
      _inventorApplication = inventorApplication;
      _sceneHandler = sceneHandler;
      _inventorApplication.ApplicationEvents.OnDocumentChange += OnDocumentChange;
      _inventorApplication.CommandManager.UserInputEvents.OnTerminateCommand += OnTerminateCommand;
      // Without this, Exited never fires and the session never stops.
      viewer.EnableRaisingEvents = true;
      viewer.Exited += ( sender, e ) => Stop();
    }

    private void OnDocumentChange( _Document documentObject, EventTimingEnum beforeOrAfter,
      CommandTypesEnum reasonsForChange, NameValueMap context, out HandlingCodeEnum handlingCode )
    {
      handlingCode = HandlingCodeEnum.kEventNotHandled;
      // Only the kAfter call proceeds, so the geometry is read once the edit is done; kBefore and
      // kAbort are ignored.
      if( beforeOrAfter != EventTimingEnum.kAfter ) return;

      lock( _lock )
      {
        _sceneHandler?.TryUpdateGeometry( InventorAssemblyIdentifier.Create( ( Document )documentObject ) );
      }
    }

    private void OnTerminateCommand( string commandName, NameValueMap context )
    {
      lock( _lock )
      {
        // Every finished command triggers this, whatever its name.
        _sceneHandler?.UpdateView();
      }
    }

    private void Stop()
    {
      _inventorApplication.ApplicationEvents.OnDocumentChange -= OnDocumentChange;
      _inventorApplication.CommandManager.UserInputEvents.OnTerminateCommand -= OnTerminateCommand;
      lock( _lock )
      {
        _sceneHandler.Dispose();
        // Cleared so that later handler calls skip the disposed handler.
        _sceneHandler = null;
      }
      Logger.Info( "The viewer has exited: the session ends" );
    }
  }
}
