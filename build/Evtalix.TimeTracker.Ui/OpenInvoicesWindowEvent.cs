/*
 * Handles its own event by calling ShowSingleWindow for InvoicesListViewModel, which opens the
 * invoice list window from the base class.
 */
using Evtalix.Framework.Ui.Events;
using Evtalix.TimeTracker.Ui.ViewModels;

namespace Evtalix.TimeTracker.Ui
{
    public class OpenInvoicesWindowEvent : StartableUiEventBase<OpenInvoicesWindowEvent>
    {
        public override void Handle(OpenInvoicesWindowEvent message)
        {
            ShowSingleWindow<InvoicesListViewModel>();
        }
    }
}
