/*
 * Shows the AppCardWindowViewModel window once, and refocuses it on repeat requests while it is
 * active.
 */
using Evtalix.Framework.Ui.ViewModels.Common;

namespace Evtalix.Framework.Ui.Events
{
    public class ShowAboutEvent : StartableUiEventBase<ShowAboutEvent>
    {
        public override void Handle(ShowAboutEvent message)
        {
            ShowSingleWindow<AppCardWindowViewModel>();
        }
    }
}
