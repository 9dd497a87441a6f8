/*
 * Lazily builds one NLog configuration from NLog.config in the plugin folder, with the
 * logDirectory variable set to the plugin's log folder, and applies it once. GetInstance keeps the
 * first Inventor version it is given. UpdateConfiguration installs the configuration and writes a
 * session header only on its first call.
 */
using System.Text;
using NLog;
using NLog.Config;

namespace RadeonProRender.Utilities
{
  internal class LogHelper
  {
    private static LogHelper _instance;

    private readonly string _inventorVersion;

    private readonly XmlLoggingConfiguration _loggingConfiguration;

    /// <summary>
    /// Guards UpdateConfiguration, so a second activation neither reapplies the configuration nor
    /// repeats the header.
    /// </summary>
    private bool _isUpdated;


    private LogHelper( string inventorVersion )
    {
      this._isUpdated = false;
      this._inventorVersion = inventorVersion;
      this._loggingConfiguration = new XmlLoggingConfiguration(
        Constants.PluginDirectoryPath + "\\NLog.config" );

      // Setting the variable in code lets the targets in NLog.config refer to logDirectory without
      // the file holding the path itself.
      this._loggingConfiguration.Variables[ "logDirectory" ] =
        Constants.LogDirectoryPath;
    }

    /// <summary>
    /// Get current instance of the log helper.
    /// </summary>
    /// <param name="inventorVersion">Use inventor version to add to header</param>
    /// <returns></returns>
    public static LogHelper GetInstance( string inventorVersion )
    {
      if( _instance == null )
      {
        // Later calls return this instance and ignore their argument, so the header always shows
        // the first version passed.
        _instance = new LogHelper( inventorVersion );
      }

      return _instance;
    }

    public void UpdateConfiguration()
    {
      if( !_isUpdated )
      {
        this._isUpdated = true;
        LogManager.Configuration = this._loggingConfiguration;
        NewSessionHeader();
      }
    }

    private void NewSessionHeader()
    {
      var sessionDelimiterText = new StringBuilder()
        .AppendLine( new string( '=', 10 ) + " Start new logging session " +
                     new string( '=', 10 ) )
        .AppendLine( "Inventor version: " + _inventorVersion );

      var logger = LogManager.GetLogger( "LogHeader" );
      // The header goes through a logger named LogHeader, so rules in NLog.config can match it by
      // that name.
      logger.Info( sessionDelimiterText.ToString() );
    }
  }
}
