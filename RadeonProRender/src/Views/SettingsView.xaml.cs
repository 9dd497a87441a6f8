/*
 * Code-behind for the settings dialog that copies values between its controls and the
 * IPluginSettings in its DataContext. Loaded fills the controls and Accept writes them back, so
 * closing any other way leaves the settings unchanged. If the data context is not an
 * IPluginSettings, the window closes as soon as it loads.
 */
using RadeonProRender.Interfaces;
using System.Windows;
using System.Windows.Forms;
using RadeonProRender.Models.Settings;

namespace RadeonProRender.Views
{
  public partial class SettingsView : Window
  {
    public SettingsView()
    {
      this.InitializeComponent();
      this.Loaded += this.OnLoadedChanged;
    }

    private void AcceptClick( object sender, RoutedEventArgs e )
    {
      // Set even when the data context is not an IPluginSettings, so the caller then sees
      // acceptance with nothing saved.
      DialogResult = true;
      if( DataContext is IPluginSettings pluginSettings )
      {
        var rprViewerSettings = pluginSettings.RprViewerSettings;
        rprViewerSettings.RprViewerPath = this.RprViewerPath.Text;
        // An indeterminate (null) check box counts as unchecked, here and for the lighting options
        // below.
        rprViewerSettings.IsRprViewerCmdShow =
          this.IsRprViewerCmdShow.IsChecked.GetValueOrDefault();

        var lightingSettings = pluginSettings.LightingSettings;
        lightingSettings.UseHdrImage =
          this.UseHdrImage.IsChecked.GetValueOrDefault();
        lightingSettings.UseEnvLight =
          this.UseEnvLight.IsChecked.GetValueOrDefault();
        lightingSettings.UseStaticLights =
          this.UseStaticLights.IsChecked.GetValueOrDefault();
        lightingSettings.UseCameraLights =
          this.UseCameraLights.IsChecked.GetValueOrDefault();

        var dataConvertSettings = pluginSettings.DataConvertSettings;
        // Formats are stored as the combo boxes' item positions, so the item order in the XAML
        // must match the values the settings expect. When nothing is selected, -1 is stored.
        dataConvertSettings.UsdDataFormat = this.UsdDataFormat.SelectedIndex;
        dataConvertSettings.IpcDataFormat = this.IpcDataFormat.SelectedIndex;
      }
    }

    private void OpenLogDirectoryClick( object sender, RoutedEventArgs e )
    {
      if( DataContext is IPluginSettings pluginSettings )
      {
        pluginSettings.OpenLogDirectory();
      }
    }

    private void BrowseClick( object sender, RoutedEventArgs e )
    {
      // Uses the WinForms dialog. The chosen path only fills the text box and reaches the settings
      // on Accept.
      var ofd = new OpenFileDialog
      {
        DefaultExt = "cmd",
        Filter =
          @"Script file (*.cmd)|*.cmd|Exe file (*.exe)|*.exe|All files (*.*)|*.*"
      };

      if( ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK )
      {
        RprViewerPath.Text = ofd.FileName;
      }
    }

    private void OnLoadedChanged( object sender, RoutedEventArgs e )
    {
      if( DataContext is IPluginSettings pluginSettings )
      {
        var rprViewerSettings = pluginSettings.RprViewerSettings;


        this.RprViewerPath.Text = rprViewerSettings.RprViewerPath;
        this.IsRprViewerCmdShow.IsChecked =
          rprViewerSettings.IsRprViewerCmdShow;

        var lightingSettings = pluginSettings.LightingSettings;
        this.UseHdrImage.IsChecked = lightingSettings.UseHdrImage;
        this.UseEnvLight.IsChecked = lightingSettings.UseEnvLight;
        this.UseStaticLights.IsChecked = lightingSettings.UseStaticLights;
        this.UseCameraLights.IsChecked = lightingSettings.UseCameraLights;


        var dataConvertSettings = pluginSettings.DataConvertSettings;
        this.UsdDataFormat.SelectedIndex = dataConvertSettings.UsdDataFormat;
        this.IpcDataFormat.SelectedIndex = dataConvertSettings.IpcDataFormat;
      }
      else
      {
        // Closes the window rather than showing empty controls when no settings object was
        // supplied.
        Close();
      }
    }
  }
}
