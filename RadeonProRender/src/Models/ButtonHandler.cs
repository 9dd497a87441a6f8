using System;
using System.Windows.Forms;
using Inventor;
using NLog;
using RadeonProRender.Interfaces;

namespace RadeonProRender.Models
{
  /// <summary>
  /// Holds a button definition and runs its action when Inventor executes the button.
  /// </summary>
  internal class ButtonHandler
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IButtonAction _action;

    private readonly Inventor.Application _inventorApplication;

    public ButtonHandler( ButtonDefinition buttonDefinition, IButtonAction action,
      Inventor.Application inventorApplication )
    {
      ButtonDefinition = buttonDefinition;
      _action = action;
      _inventorApplication = inventorApplication;
      ButtonDefinition.OnExecute += OnExecute;
    }

    public ButtonDefinition ButtonDefinition { get; }

    /// <summary>
    /// A failing action is logged and shown, not thrown back into Inventor.
    /// </summary>
    private void OnExecute( NameValueMap context )
    {
      try
      {
        _action.ButtonAction( _inventorApplication, context );
      }
      catch( Exception e )
      {
        Logger.Error( e, "'" + ButtonDefinition.DisplayName + "' action crash" );
        MessageBox.Show( e.ToString() );
      }
    }
  }
}
