using System.Diagnostics;
using Inventor;
using RadeonProRender.Interfaces;
using RadeonProRender.Models.Settings;
using RadeonProRender.Utilities;

namespace RadeonProRender.Models.Actions
{
  /// <summary>
  /// The View USD button: streams the active assembly to the USD viewer on a new address for
  /// each session, starts the viewer with that address and keeps it in step while it runs.
  /// </summary>
  internal class RprViewerAction : IButtonAction
  {
    private static readonly SessionsTcpAdressCreator TcpAdressCreator = new SessionsTcpAdressCreator();

    public bool ButtonAction( Inventor.Application inventorApp, NameValueMap context )
    {
      var assembly = SceneConversion.GetAssembly( inventorApp );
      if( assembly == null )
      {
        return false;
      }

      var tcpAddress = TcpAdressCreator.CreateTcpAdress();
      var sceneHandler = SceneConversion.Convert( new ConvertParameters( inventorApp, assembly, false, tcpAddress ) );

      var viewerSettings = RprViewerSettings.Instance;
      var viewer = Process.Start( new ProcessStartInfo( viewerSettings.RprViewerPath, tcpAddress )
      {
        UseShellExecute = false,
        CreateNoWindow = !viewerSettings.IsRprViewerCmdShow
      } );
      new ViewerSession( inventorApp, sceneHandler, viewer );
      return true;
    }
  }
}
