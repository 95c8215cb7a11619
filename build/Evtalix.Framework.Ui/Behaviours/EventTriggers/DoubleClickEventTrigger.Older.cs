/*
 * Passes a mouse button event on to the trigger's actions only when it is a double click; single
 * clicks and non-mouse events do nothing.
 */
using System;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Evtalix.Framework.Ui.Behaviours.EventTriggers {
  public class DoubleClickEventTrigger: EventTrigger {
    protected override void OnEvent( EventArgs eventArgs ) {
      var args = eventArgs as MouseButtonEventArgs;
      if ( args == null ) return;

      if ( args.ClickCount == 2 )
      {
        base.OnEvent( eventArgs );
      }
    }
  }
}
