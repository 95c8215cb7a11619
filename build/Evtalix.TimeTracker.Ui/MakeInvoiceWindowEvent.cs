/*
 * Handles its own event by calling ShowSingleWindow for TimeTrackerReportViewModel, the same view
 * model ShowTimeTrackerReportEvent opens.
 */
using Evtalix.Framework.Ui.Events;
using Evtalix.TimeTracker.Ui.ViewModels;

namespace Evtalix.TimeTracker.Ui
{
    public class MakeInvoiceWindowEvent : StartableUiEventBase<MakeInvoiceWindowEvent>
    {
        public override void Handle(MakeInvoiceWindowEvent message)
        {
            ShowSingleWindow<TimeTrackerReportViewModel>();
        }
    }
}
