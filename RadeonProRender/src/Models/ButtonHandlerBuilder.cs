/*
 * Creates the add-in's three button handlers. Each public factory pairs a new action with a
 * ButtonDescription filled from Resources. It then passes both to Build, which turns the
 * description into an Inventor button definition and wraps it in a ButtonHandler. The handler is
 * what runs the action on a click.
 */
using Inventor;
using RadeonProRender.Interfaces;
using RadeonProRender.Models.Actions;
using RadeonProRender.Properties;
using RadeonProRender.Utilities;

namespace RadeonProRender.Models
{
  /// <summary>
  /// Makes the add-in's three buttons, each with its texts and icons from the resources.
  /// </summary>
  internal static class ButtonHandlerBuilder
  {
    /// <summary>
    /// The four images are in the constructor's order: dark 16, dark 32, light 16, light 32.
    /// Swapping them would show the wrong icon size or theme.
    /// </summary>
    public static ButtonHandler UsdConverter( Application inventorApplication, string clientId ) =>
      Build( inventorApplication, clientId, new UsdConverterAction(),
        new ButtonDescription( Resources.USDConverter_ButtonName, Resources.USDConverter_ButtonInternalName,
          Resources.USDConverter_ButtonDescription, Resources.USDConverter_ButtonTooltip,
          Resources.USD_dark_16x16, Resources.USD_dark_32x32, Resources.USD_light_16x16, Resources.USD_light_32x32 ) );

    /// <summary>
    /// Uses the LANLETRA icon set with the RPRViewer texts.
    /// </summary>
    public static ButtonHandler RprViewer( Application inventorApplication, string clientId ) =>
      Build( inventorApplication, clientId, new RprViewerAction(),
        new ButtonDescription( Resources.RPRViewer_ButtonName, Resources.RPRViewer_ButtonInternalName,
          Resources.RPRViewer_ButtonDescription, Resources.RPRViewer_ButtonTooltip,
          Resources.LANLETRA_dark_16x16, Resources.LANLETRA_dark_32x32, Resources.LANLETRA_light_16x16,
          Resources.LANLETRA_light_32x32 ) );

    public static ButtonHandler SettingsMenu( Application inventorApplication, string clientId ) =>
      Build( inventorApplication, clientId, new SettingsMenuAction(),
        new ButtonDescription( Resources.Settings_ButtonName, Resources.Settings_ButtonInternalName,
          Resources.Settings_ButtonDescription, Resources.Settings_ButtonTooltip,
          Resources.Settings_dark_16x16, Resources.Settings_dark_32x32, Resources.Settings_light_16x16,
          Resources.Settings_light_32x32 ) );

    /// <summary>
    /// All three buttons share these choices: a command that does not edit shape, and text shown
    /// always. Each call creates a new ButtonDefinition through ConstructButtonDefinition, and
    /// ButtonHandler subscribes to its OnExecute.
    /// </summary>
    private static ButtonHandler Build( Application inventorApplication, string clientId,
      IButtonAction action, IButtonDescription description ) =>
      new ButtonHandler(
        InventorAssemblyUtils.ConstructButtonDefinition( description, clientId,
          CommandTypesEnum.kNonShapeEditCmdType, ButtonDisplayEnum.kAlwaysDisplayText, inventorApplication ),
        action, inventorApplication );
  }
}
