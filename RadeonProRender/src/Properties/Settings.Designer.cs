namespace RadeonProRender.Properties
{
  using System.Configuration;

  /// <summary>
  /// The add-in's user settings, kept by the .NET settings provider.
  /// </summary>
  internal sealed class Settings : ApplicationSettingsBase
  {
    public static Settings Default { get; } = ( Settings )Synchronized( new Settings() );

    [UserScopedSetting]
    [DefaultSettingValue( @"C:\Program Files\RPRViewer\RPRViewer.exe" )]
    public string UsdViewerPath
    {
      get => ( string )this[ nameof( UsdViewerPath ) ];
      set => this[ nameof( UsdViewerPath ) ] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue( "False" )]
    public bool IsRprViewerCmdShow
    {
      get => ( bool )this[ nameof( IsRprViewerCmdShow ) ];
      set => this[ nameof( IsRprViewerCmdShow ) ] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue( "True" )]
    public bool UseEnvLight
    {
      get => ( bool )this[ nameof( UseEnvLight ) ];
      set => this[ nameof( UseEnvLight ) ] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue( "True" )]
    public bool UseHdrImage
    {
      get => ( bool )this[ nameof( UseHdrImage ) ];
      set => this[ nameof( UseHdrImage ) ] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue( "True" )]
    public bool UseStaticLights
    {
      get => ( bool )this[ nameof( UseStaticLights ) ];
      set => this[ nameof( UseStaticLights ) ] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue( "True" )]
    public bool UseCameraLights
    {
      get => ( bool )this[ nameof( UseCameraLights ) ];
      set => this[ nameof( UseCameraLights ) ] = value;
    }

    /// <summary>
    /// Index into UsdDataConverter.Enums.UsdDataFormat: 0 is USD, 1 is USDA.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue( "0" )]
    public int UsdDataFormat
    {
      get => ( int )this[ nameof( UsdDataFormat ) ];
      set => this[ nameof( UsdDataFormat ) ] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue( "0" )]
    public int IpcDataFormat
    {
      get => ( int )this[ nameof( IpcDataFormat ) ];
      set => this[ nameof( IpcDataFormat ) ] = value;
    }
  }
}
