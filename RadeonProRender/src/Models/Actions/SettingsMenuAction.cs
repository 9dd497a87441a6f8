using Inventor;
using RadeonProRender.Interfaces;
using RadeonProRender.ViewModels;
using RadeonProRender.Views;

namespace RadeonProRender.Models.Actions
{
  /// <summary>
  /// The Settings button: opens the settings dialog and saves what it accepted.
  /// </summary>
  internal class SettingsMenuAction : IButtonAction
  {
    public bool ButtonAction( Inventor.Application inventorApp, NameValueMap context )
    {
      var viewModel = new SettingsMenuViewModel();
      var settingsView = new SettingsView { DataContext = viewModel };
      if( settingsView.ShowDialog() != true )
      {
        return false;
      }

      viewModel.UpdateSettings();
      return true;
    }
  }
}
