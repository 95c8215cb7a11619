/*
 * Event trigger that runs its actions only for mouse button events with a click count of two, so
 * single clicks and other event types do nothing.
 */
using System;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Evtalix.Framework.Ui.Behaviours.EventTriggers
{
    public class DoubleClickEventTrigger : EventTrigger
    {
        protected override void OnEvent(EventArgs eventArgs)
        {
            var mouseArg = eventArgs as MouseButtonEventArgs;

            if (mouseArg == null)
            {
                return;
            }

            if (mouseArg.ClickCount == 2)
            {
                base.OnEvent(eventArgs);
            }
        }
    }
}
