/*
 * Handles ShowTimeSheetWindowEvent by asking the base class's ShowSingleWindow for a
 * TimeSheetViewModel window, ignoring the message contents.
 */
using Evtalix.Framework.Ui.Events;
using Evtalix.TimeSpent.Ui.ViewModels;

namespace Evtalix.TimeSpent.Ui
{
    public class ShowTimeSheetWindowEvent:StartableUiEventBase<ShowTimeSheetWindowEvent>
    {
        public override void Handle(ShowTimeSheetWindowEvent message)
        {
            base.ShowSingleWindow<TimeSheetViewModel>();
        }
    }
}
