/*
 * Shows the HelpViewModel window once, and refocuses it while it is active.
 */
using Evtalix.Framework.Ui.ViewModels.Common;

namespace Evtalix.Framework.Ui.Events
{
    public class ShowHelpEvent : StartableUiEventBase<ShowHelpEvent>
    {
        public override void Handle(ShowHelpEvent message)
        {
            ShowSingleWindow<HelpViewModel>();
        }
    }
}
