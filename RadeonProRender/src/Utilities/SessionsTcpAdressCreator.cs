/*
 * Hands out loopback TCP addresses on consecutive ports, starting by default at 1984, then 1985,
 * and so on.
 */
namespace RadeonProRender.Utilities
{
  internal class SessionsTcpAdressCreator
  {
    private const string tcpAddress = @"tcp://127.0.0.1";

    private int _currentPort;

    public SessionsTcpAdressCreator( int startPort = 1984 )
    {
      _currentPort = startPort;
    }

    public string CreateTcpAdress()
    {
      return $"{tcpAddress}:{_currentPort++}";
    }
  }
}
