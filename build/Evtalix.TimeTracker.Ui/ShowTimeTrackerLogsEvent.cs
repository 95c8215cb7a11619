/*
 * Handles its own event by calling ShowSingleWindow for TimeEntryLogsListViewModel;
 * ShowTeamSheetEvent opens the same view model.
 */
using Evtalix.Framework.Ui.Events;
using Evtalix.TimeTracker.Ui.ViewModels;

namespace Evtalix.TimeTracker.Ui
{
    public class ShowTimeTrackerLogsEvent : StartableUiEventBase<ShowTimeTrackerLogsEvent>
    {
        public override void Handle(ShowTimeTrackerLogsEvent message)
        {
            ShowSingleWindow<TimeEntryLogsListViewModel>();
        }
    }
}
