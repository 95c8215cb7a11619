/*
 * Handles an OpenInvoicesWindowEvent by asking the base class's ShowSingleWindow for an
 * InvoicesListViewModel window; the message itself is never read.
 */
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Events;
using Evtalix.TimeSpent.Ui.ViewModels;
using Caliburn.Micro;

namespace Evtalix.TimeSpent.Ui
{
    public class OpenInvoicesWindowEvent:StartableUiEventBase<OpenInvoicesWindowEvent>
    {
        public override void Handle(OpenInvoicesWindowEvent message)
        {
            base.ShowSingleWindow<InvoicesListViewModel>();
        }
    }
}
