using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Inventor;
using NLog;
using RadeonProRender.Interfaces;
using RadeonProRender.Models;
using RadeonProRender.Properties;
using RadeonProRender.Utilities;
using StdAccess = stdole;

namespace RadeonProRender
{
  /// <summary>
  /// Represents a wrapper for the Inventor standard add-in part of the add-in.
  /// </summary>
  [Guid( "b1776ea0-2e04-4af6-a20d-af40fae2b756" )]
  // ReSharper disable once InconsistentNaming
  public class StandardAddInServer : ApplicationAddInServer
  {
    /// <summary>
    /// Every ribbon panel created on activation, kept so Deactivate can delete each one.
    /// </summary>
    private readonly List< RibbonPanel > m_addinsRibbonPanels =
      new List< RibbonPanel >();


    /// <summary>
    /// The actual button handler of the Inventor addin.
    /// </summary>
    private ButtonHandler _rprViewerButton;

    /// <summary>
    /// The actual button handler of the Inventor addin.
    /// </summary>
    private ButtonHandler _usdConverterButton;

    /// <summary>
    /// The actual button handler of the Inventor addin.
    /// </summary>
    private ButtonHandler _settingsButton;


    /// <summary>
    /// Private field of Inventor application instance.
    /// </summary>
    private Inventor.Application m_inventorApplication;

    /// <summary>
    /// Cleared in Deactivate; no handlers are attached to it in this class.
    /// </summary>
    private UserInterfaceEvents m_userInterfaceEvents;


    /// <summary>
    /// Static logger instance.
    /// </summary>
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// The delegate fields below are only ever assigned null in Deactivate.
    /// </summary>
    private ComboBoxDefinitionSink_OnSelectEventHandler
      SlotHeightComboBox_OnSelectEventDelegate;

    private ComboBoxDefinitionSink_OnSelectEventHandler
      SlotWidthComboBox_OnSelectEventDelegate;

    private UserInterfaceEventsSink_OnResetCommandBarsEventHandler
      UserInterfaceEventsSink_OnResetCommandBarsEventDelegate;

    private UserInterfaceEventsSink_OnResetEnvironmentsEventHandler
      UserInterfaceEventsSink_OnResetEnvironmentsEventDelegate;

    private UserInterfaceEventsSink_OnResetRibbonInterfaceEventHandler
      UserInterfaceEventsSink_OnResetRibbonInterfaceEventDelegate;

    /// <summary>
    /// Implement automation interface for the plugin.
    /// </summary>
    public object Automation
    {
      // No automation object is exposed to other clients.
      get { return null; }
    }

    /// <summary>
    ///   This method is called when Invnentor loads the add-in. The AddInSiteObject provides access point to
    ///   the Inventor hosting environment.
    ///   We save the variable for accessing to the Inventor application object.
    ///   We create the buttons, the command category and the toolbar or ribbon panels.
    /// </summary>
    /// <param name="addInSiteObject">The site object, managing this AddIn</param>
    /// <param name="firstTime">First time has flag true, other has false</param>
    public void Activate( ApplicationAddInSite addInSiteObject,
      bool firstTime )
    {
      try
      {
        // Runs first so the environment variable is already set for anything loaded later in this
        // process.
        SetLocalEnvVariables();

        // Save the variable for accessing to the Inventor application.
        m_inventorApplication = addInSiteObject.Application;

        // Load NLog.config from the plugin folder and write the session header.
        LogHelper.GetInstance( m_inventorApplication.SoftwareVersion.DisplayVersion ).UpdateConfiguration();

        // Get the GUID from the assembly definition. We need this because controls on the ribbon, it's work tab need a
        // reference to the CommandManager. Since this is an addin, we need to
        // identify our client id.
        GuidAttribute addInCLSIDAttribute =
          (GuidAttribute)System.Attribute.GetCustomAttribute(
            typeof( StandardAddInServer ), typeof( GuidAttribute ) );
        // Inventor expects the client id as the class GUID wrapped in braces, matching the Guid
        // attribute above.
        string clientId = "{" + addInCLSIDAttribute.Value + "}";

        // Create start controls
        _usdConverterButton = ButtonHandlerBuilder.UsdConverter(
          m_inventorApplication, clientId );
        // Each builder is given the same client id so the buttons belong to this add-in.
        _rprViewerButton =
          ButtonHandlerBuilder.RprViewer( m_inventorApplication, clientId );
        _settingsButton = ButtonHandlerBuilder.SettingsMenu(
          m_inventorApplication, clientId );

        // Create a new category to hold our command.
        var commandCategory =
          m_inventorApplication.CommandManager.CommandCategories.Add(
            "Slot",
            "Autodesk:RadeonProRender:SlotCmdCat",
            clientId );

        // The category holds all three buttons, which the user can find when customizing commands.
        commandCategory.Add( _rprViewerButton.ButtonDefinition );
        commandCategory.Add( _usdConverterButton.ButtonDefinition );
        commandCategory.Add( _settingsButton.ButtonDefinition );

        // The command bar is created only on the first load; later loads rely on the one Inventor
        // kept. Ribbon panels are created on every load, since Deactivate deletes them.
        if( firstTime || m_inventorApplication.UserInterfaceManager.InterfaceStyle !=
            InterfaceStyleEnum.kTraditionalInterface )
        {
          UserInterfaceManager userInterfaceManager =
            m_inventorApplication.UserInterfaceManager;

          // The classic interface has no ribbon, so the buttons go on a command bar instead.
          if( userInterfaceManager.InterfaceStyle ==
              InterfaceStyleEnum.kTraditionalInterface )
          {
            // Create a command bar on the toolbar.
            var commandBar =
              userInterfaceManager.CommandBars.Add(
                "Slot",
                "Autodesk:RadeonProRender:RadeonProRenderToolBar",
                CommandBarTypeEnum.kRegularCommandBar,
                clientId );

            // Add buttons on the toolbar.
            commandBar.Controls.AddButton(
              _rprViewerButton.ButtonDefinition, 0 );
            // The second argument sets the position on the command bar: viewer, converter, then
            // settings.
            commandBar.Controls.AddButton(
              _usdConverterButton.ButtonDefinition, 1 );
            commandBar.Controls.AddButton(
              _settingsButton.ButtonDefinition, 2 );

            // Add command bar to the panel bar of the FWxMainFrameEnvironment environment.
            ((PanelBarObject)
              userInterfaceManager.Environments[ "FWxMainFrameEnvironment" ]
              .PanelBar).CommandBarList.Add( commandBar );
          }
          else
          {
            // Get panel to hold the slot. Controls on the ribbon must be in
            // the Commands collection for the client that owns them.
            RibbonTab inventorRibbonSlot =
              userInterfaceManager.Ribbons[ "Part" ]
                .RibbonTabs[ "id_TabTools" ];
            // Both the part and assembly ribbons get the panel on their Tools tab, so the buttons
            // show for either document type.
            RibbonTab inventorRibbonSlotAssembly =
              userInterfaceManager.Ribbons[ "Assembly" ]
                .RibbonTabs[ "id_TabTools" ];
            // One internal name and client id serve every panel; they differ only by the ribbon
            // tab they are added to.
            var addinsPanelClientId =
              "{Autodesk:RadeonProRender:RadeonProRenderRibbonPanel:ClientId}";
            var addinsPanelInternalName =
              "Autodesk:RadeonProRender:RadeonProRenderRibbonPanel";

            // Older releases also show the panel on the ribbon used when no document is open.
            if( m_inventorApplication.SoftwareVersion.Major <=
                Constants.INVENTOR_2021_MAJOR_VERSION )
            {
              RibbonTab inventorRibbonSlotDrawing =
                userInterfaceManager.Ribbons[ "ZeroDoc" ]
                  .RibbonTabs[ "id_TabTools" ];
              // Added before the part and assembly panels, so on those releases it is first in the
              // list.
              m_addinsRibbonPanels.Add(
                inventorRibbonSlotDrawing.RibbonPanels.Add(
                  Resources.PluginRibbonName, addinsPanelInternalName,
                  addinsPanelClientId, "", false ) );
            }

            m_addinsRibbonPanels.Add(
              inventorRibbonSlot.RibbonPanels.Add(
                Resources.PluginRibbonName, addinsPanelInternalName,
                addinsPanelClientId, "", false ) );
            m_addinsRibbonPanels.Add(
              inventorRibbonSlotAssembly.RibbonPanels.Add(
                Resources.PluginRibbonName, addinsPanelInternalName,
                addinsPanelClientId, "", false ) );

            // Every panel gets the same three buttons in the same order, all with large icons and
            // text.
            foreach( RibbonPanel ribbonPanel in m_addinsRibbonPanels )
            {
              var controls = ribbonPanel.CommandControls;

              controls.AddButton( _rprViewerButton.ButtonDefinition, true,
                true );
              controls.AddButton( _usdConverterButton.ButtonDefinition, true,
                true );
              controls.AddButton( _settingsButton.ButtonDefinition, true,
                true );
            }
          }
        }

        // Update path to viewer
        PluginSettingsKeeper.UpdateViewerPath();
      }
      catch( Exception e )
      {
        // Any failure during setup is logged and shown, not rethrown, so a partly created UI may
        // remain.
        Logger.Error( e, "Plugin init crash" );
        MessageBox.Show( e.ToString() );
      }
    }

    /// <summary>
    ///   This method is called by Invertor when the addin is unloaded.
    ///   The addIn will be unloaded either manually
    ///   by the user or  when the hosting Inventor exe unloads.
    /// </summary>
    public void Deactivate()
    {
      // Release objects.
      UserInterfaceEventsSink_OnResetCommandBarsEventDelegate = null;
      // Release objects in reverse of setup, with the application handle released last.
      UserInterfaceEventsSink_OnResetEnvironmentsEventDelegate = null;
      m_userInterfaceEvents = null;

      // Empty when the traditional interface was used.
      if( m_addinsRibbonPanels.Count != 0 )
      {
        foreach( RibbonPanel ribbon in m_addinsRibbonPanels )
        {
          ribbon.Delete();
        }
      }

      // Releases the COM reference to Inventor so the host process can exit cleanly. Without COM
      // (Mono) the application is a plain object and has no reference to release.
      if( Marshal.IsComObject( m_inventorApplication ) )
        Marshal.ReleaseComObject( m_inventorApplication );
      m_inventorApplication = null;

      // Flushes and closes NLog targets before the add-in unloads.
      LogManager.Shutdown();

      // Forces collection and finalizers to run so remaining COM wrappers release their references
      // now.
      GC.Collect();
      GC.WaitForPendingFinalizers();
    }

    /// <summary>
    /// Called when the user runs the command in the Add-In.
    /// </summary>
    /// <param name="commandID">The command identifier.</param>
    public void ExecuteCommand( int commandID )
    {
    }

    /// <summary>
    /// Set local environment variables
    /// </summary>
    private void SetLocalEnvVariables()
    {
      // Points the USD plugin search path at the "share" folder in the plugin directory; it
      // affects this process only.
      System.Environment.SetEnvironmentVariable( RadeonProRender.Constants.PXR_PLUGIN_PATH_NAME,
        Constants.PluginDirectoryPath + @"\share" );
    }

    /// <summary>
    /// Handles the reset of the command bars.
    /// </summary>
    /// <param name="commandBars"></param>
    /// <param name="context"></param>
    private void UserInterfaceEvents_OnResetCommandBars(
      ObjectsEnumerator commandBars, NameValueMap context )
    {
    }
  }
}
