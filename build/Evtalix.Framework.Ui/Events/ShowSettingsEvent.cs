/*
 * Opens the settings window as a single instance, both when its own startable event arrives and
 * when an OpenSettingsRequest message is handled.
 */
using Evtalix.EasyProjects.Ui.ViewModels.Settings;
using Evtalix.Framework.Ui.Controls;
using Evtalix.Framework.Ui.Helpers;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui.Events
{
    public class ShowSettingsEvent : StartableUiEventBase<ShowSettingsEvent>,
        IHandle<OpenSettingsRequest>
    {
        public override void Handle(ShowSettingsEvent message)
        {
            ShowSingleWindow<SettingsViewModel>();
        }

        /// <summary>
        /// Takes the same window path as the handler above, so either message reuses an active
        /// settings window.
        /// </summary>
        public void Handle(OpenSettingsRequest message)
        {
            ShowSingleWindow<SettingsViewModel>();
        }
    }
}
