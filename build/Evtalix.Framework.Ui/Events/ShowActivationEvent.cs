/*
 * Shows the LicenseViewModel window once, and refocuses it on repeat requests while it is active.
 */
using Evtalix.Framework.Ui.ViewModels.Common;

namespace Evtalix.Framework.Ui.Events
{
    public class ShowActivationEvent : StartableUiEventBase<ShowActivationEvent>
    {
        public override void Handle(ShowActivationEvent message)
        {
            ShowSingleWindow<LicenseViewModel>();
        }
    }
}
