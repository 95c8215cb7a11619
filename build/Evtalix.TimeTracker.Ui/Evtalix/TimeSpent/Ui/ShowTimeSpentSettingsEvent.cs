/*
 * Opens the settings window for either its own event or an OpenSettingsRequest and, when a window
 * comes back, makes a TimeSpentSettingsViewModel item active.
 */
using System.Linq;

using Evtalix.EasyProjects.Ui.ViewModels.Settings;
using Evtalix.Framework.Ui.Events;
using Evtalix.TimeSpent.Ui.ViewModels;

using Caliburn.Micro;

namespace Evtalix.TimeSpent.Ui
{
    public class ShowTimeSpentSettingsEvent:StartableUiEventBase<ShowTimeSpentSettingsEvent>,IHandle<OpenSettingsRequest>
    {
        public override void Handle(ShowTimeSpentSettingsEvent message)
        {
            var window = base.ShowSingleWindow<SettingsViewModel>();
            if (window!=null)
                window.ActiveItem = window.Items.OfType<TimeSpentSettingsViewModel>().FirstOrDefault();
        }

        public void Handle(OpenSettingsRequest message)
        {
            var window = base.ShowSingleWindow<SettingsViewModel>();
            // Last, not first, match: this differs only if Items holds several
            // TimeSpentSettingsViewModel entries; finding none sets ActiveItem to null.
            if (window != null)
                window.ActiveItem = window.Items.OfType<TimeSpentSettingsViewModel>().LastOrDefault();
        }
    }
}
