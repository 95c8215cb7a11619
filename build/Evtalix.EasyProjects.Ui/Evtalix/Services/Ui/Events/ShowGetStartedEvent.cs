/*
 * Handles ShowGetStartedEvent by resolving a GettingStartedViewModel from the Caliburn.Micro IoC
 * container and opening it as a window through the inherited WindowManager.
 */
using Evtalix.EasyProjects.Ui.ViewModels;
using Evtalix.EasyProjects.Ui.ViewModels.GettingStarted;
using Evtalix.Framework.Events;
using Evtalix.Framework.Ui.Events;
using Caliburn.Micro;

namespace Evtalix.Services.Ui.Events
{
    public class ShowGetStartedEvent : StartableUiEventBase<ShowGetStartedEvent>
    {

        public override void Handle(ShowGetStartedEvent message)
        {
            GettingStartedViewModel viewModel = IoC.Get<GettingStartedViewModel>();
            this.WindowManager.ShowWindow(viewModel);
        }
    }
}
