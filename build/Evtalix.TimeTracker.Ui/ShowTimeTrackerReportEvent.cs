/*
 * Handles its own event by calling ShowSingleWindow for TimeTrackerReportViewModel;
 * MakeInvoiceWindowEvent opens the same view model.
 */
using Evtalix.Framework.Ui.Events;
using Evtalix.TimeTracker.Ui.ViewModels;

namespace Evtalix.TimeTracker.Ui
{
    public class ShowTimeTrackerReportEvent : StartableUiEventBase<ShowTimeTrackerReportEvent>
    {
        public override void Handle(ShowTimeTrackerReportEvent message)
        {
            ShowSingleWindow<TimeTrackerReportViewModel>();
        }
    }
}
