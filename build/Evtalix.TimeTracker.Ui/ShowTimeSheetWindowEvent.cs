/*
 * Handles its own event by calling ShowSingleWindow for TimeSheetViewModel, which opens the time
 * sheet window from the base class.
 */
using Evtalix.Framework.Ui.Events;
using Evtalix.TimeTracker.Ui.ViewModels;

namespace Evtalix.TimeTracker.Ui
{
    public class ShowTimeSheetWindowEvent : StartableUiEventBase<ShowTimeSheetWindowEvent>
    {
        public override void Handle(ShowTimeSheetWindowEvent message)
        {
            ShowSingleWindow<TimeSheetViewModel>();
        }
    }
}
