/*
 * Reads and writes the plugin's user settings, keeping the UsdViewerPath setting in step with a
 * registry value under the current user. A read of that key first pulls the registry value into
 * the settings. A write pushes the new path to the registry only when a non-empty registry value
 * exists and differs. Failures are logged rather than thrown, and GetValue then returns the
 * supplied default.
 */
using Microsoft.Win32;
using NLog;

namespace RadeonProRender.Utilities
{
  using PluginSettings = Properties.Settings;

  internal static class PluginSettingsKeeper
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private static readonly PluginSettings _settings;

    static PluginSettingsKeeper()
    {
      _settings = PluginSettings.Default;
    }

    public static void ChangeValue< T >( string keyName, T newValue )
    {
      try
      {
        _settings[ keyName ] = newValue;
        _settings.Save();

        // Registry.GetValue yields null when the key is missing, and the registry is then left
        // alone. Under an existing key with no value it yields the default path, and the value is
        // then written.
        if( keyName == "UsdViewerPath" )
        {
          var registerViewerExec = GetRegistryViewerExec();
          if( !string.IsNullOrEmpty( registerViewerExec ) &&
              registerViewerExec != _settings[ keyName ] as string )
          {
            Registry.SetValue( 
              RadeonProRender.Constants.USD_VIEWER_PATH_REGISTRY_KEY_NAME,
              RadeonProRender.Constants.USD_VIEWER_PATH_REGISTRY_VALUE_NAME, 
              newValue );
          }
        }
      }
      catch( System.Exception e )
      {
        Logger.Error( e, "Problem with setting register/setting value" );
      }
    }

    public static T GetValue< T >( string keyName, T defaultValue = default )
    {
      try
      {
        // Refreshing from the registry first means the registry value, when there is one, wins
        // for the viewer path.
        if( keyName == "UsdViewerPath" )
        {
          UpdateViewerPath();
        }

        // A stored value whose type is not T throws InvalidCastException, which is caught and
        // turned into defaultValue.
        return ( T )_settings[ keyName ];
      }
      catch( System.Exception e )
      {
        Logger.Error( e, "Problem with getting register/setting value" );
        return defaultValue;
      }
    }

    /// <summary>
    /// Copies the registry viewer path into the settings, saving only when it differs; without
    /// the registry key the settings keep their path.
    /// </summary>
    public static void UpdateViewerPath()
    {
      var registerViewerExec = GetRegistryViewerExec();
      string storageViewerPath = _settings[ "UsdViewerPath" ] as string;
      // Example: if the registry holds path A and the settings hold B, the settings become A and
      // are saved. If both hold A, nothing is saved.
      if( registerViewerExec != null && registerViewerExec != storageViewerPath )
      {
        _settings[ "UsdViewerPath" ] = registerViewerExec;
        _settings.Save();
      }
    }

    private static string GetRegistryViewerExec()
    {
      // The third argument is returned when the key exists but the value does not, while a missing
      // key yields null.
      return Registry.GetValue(
        RadeonProRender.Constants.USD_VIEWER_PATH_REGISTRY_KEY_NAME,
        RadeonProRender.Constants.USD_VIEWER_PATH_REGISTRY_VALUE_NAME,
        RadeonProRender.Constants.DEFAULT_USD_VIEWER_PATH ) as string;
    }
  }
}
