/*
 * Handles ShowTimeSpentLogsEvent by asking the base class's ShowSingleWindow for a
 * TimeEntryLogsListViewModel window, ignoring the message contents.
 */
using Evtalix.Framework.Ui.Events;
using Evtalix.TimeSpent.Ui.ViewModels;


namespace Evtalix.TimeSpent.Ui
{
    public class ShowTimeSpentLogsEvent:StartableUiEventBase<ShowTimeSpentLogsEvent>
    {
        public override void Handle(ShowTimeSpentLogsEvent message)
        {
            base.ShowSingleWindow<TimeEntryLogsListViewModel>();
        }
    }
}
