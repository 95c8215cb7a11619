/*
 * Two event handlers that each open one window through ShowSingleWindow: the users list here, and
 * the time entry logs list for ShowTeamSheetEvent.
 */
using Evtalix.Framework.Ui.Events;
using Evtalix.TimeTracker.Ui.ViewModels;

namespace Evtalix.TimeTracker.Ui
{
    public class ShowTimeTrackerUsersEvent : StartableUiEventBase<ShowTimeTrackerUsersEvent>
    {
        public override void Handle(ShowTimeTrackerUsersEvent message)
        {
            ShowSingleWindow<TimeTrackerUsersListViewModel>();
        }
    }

    public class ShowTeamSheetEvent : StartableUiEventBase<ShowTeamSheetEvent>
    {
        public override void Handle(ShowTeamSheetEvent message)
        {
            // Opens the same view model as ShowTimeTrackerLogsEvent, so both events lead to the
            // logs list window.
            ShowSingleWindow<TimeEntryLogsListViewModel>();
        }
    }

}
