/*
 * Opens the settings window through ShowSingleWindow<SettingsViewModel> and selects its
 * time-tracker tab. It does this both for its own event and for an OpenSettingsRequest message. If
 * ShowSingleWindow returns null, no tab is selected.
 */
using System.Linq;
using Evtalix.EasyProjects.Ui.ViewModels.Settings;
using Evtalix.Framework.Ui.Events;
using Evtalix.TimeTracker.Ui.ViewModels;
using Caliburn.Micro;

namespace Evtalix.TimeTracker.Ui
{
    public class ShowTimeTrackerSettingsEvent : StartableUiEventBase<ShowTimeTrackerSettingsEvent>,
        IHandle<OpenSettingsRequest>
    {
        public override void Handle(ShowTimeTrackerSettingsEvent message)
        {
            var settingsProjectViewModel = ShowSingleWindow<SettingsViewModel>();

            if (settingsProjectViewModel!=null)
            {
                // Picks the first TimeTrackerSettingsViewModel among the window's items. If there
                // is none, FirstOrDefault returns null and ActiveItem is set to null.
                settingsProjectViewModel.ActiveItem =
                    settingsProjectViewModel.Items.OfType < TimeTrackerSettingsViewModel>().FirstOrDefault();
            }
        }

        public void Handle(OpenSettingsRequest message)
        {
            var settingsProjectViewModel = ShowSingleWindow<SettingsViewModel>();

            if (settingsProjectViewModel != null)
            {
                // Picks the last matching item rather than the first; with a single
                // TimeTrackerSettingsViewModel both handlers select the same tab, and with none
                // ActiveItem becomes null.
                settingsProjectViewModel.ActiveItem =
                    settingsProjectViewModel.Items.OfType<TimeTrackerSettingsViewModel>().LastOrDefault();
            }
        }
    }
}
