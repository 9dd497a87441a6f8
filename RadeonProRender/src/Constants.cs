namespace RadeonProRender
{
  /// <summary>
  /// Path and version constants shared by the add-in; the directory paths are built once from
  /// APPDATA when the class is first touched.
  /// </summary>
  internal static class Constants
  {
    /// <summary>
    /// Value of USD viewer path in local register.
    /// </summary>
    public const string DEFAULT_USD_VIEWER_PATH =
      @"C:\Program Files\RPRViewer\RPRViewer.exe";

    /// <summary>
    /// The key name of the register to get the path to USD_viewer.exe.
    /// </summary>
    public const string USD_VIEWER_PATH_REGISTRY_KEY_NAME =
      @"HKEY_CURRENT_USER\SOFTWARE\RPR\USDViewer";

    /// <summary>
    /// The key name of the register to get the path to USD_viewer.exe.
    /// </summary>
    public const string USD_VIEWER_PATH_REGISTRY_VALUE_NAME = "UsdViewerExec";


    /// <summary>
    /// The common part of the path to the plugin.
    /// </summary>
    public static readonly string PluginDirectoryPath =
      System.Environment.GetEnvironmentVariable( "APPDATA" ) +
      @"\Autodesk\ApplicationPlugins\" + @"RadeonProRender";

    /// <summary>
    /// Also passed to NLog as the "logDirectory" variable and opened by the settings dialog, so
    /// both point at the same folder.
    /// </summary>
    public static readonly string LogDirectoryPath =
      PluginDirectoryPath + @"\logs";

    /// <summary>
    /// Name of the environment variable that Activate sets to the plugin "share" folder.
    /// </summary>
    public const string PXR_PLUGIN_PATH_NAME = "PXR_PLUGINPATH_NAME";

    public static readonly string MaterialLibraryPath =
      PluginDirectoryPath + @"\AdskMatLib";

    /// <summary>
    /// Compared with Application.SoftwareVersion.Major; releases at or below this value also get a
    /// panel on the "ZeroDoc" ribbon.
    /// </summary>
    public const int INVENTOR_2021_MAJOR_VERSION = 25;
    public const int INVENTOR_2023_MAJOR_VERSION = 27;
  }
}
