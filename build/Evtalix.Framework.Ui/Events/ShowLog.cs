/*
 * Two UI event handlers. One opens the log window, and the other asks the web browser service to
 * open the product help page.
 */
namespace Evtalix.Framework.Ui.Events
{
    #region using directives

    using Evtalix.EasyProjects.Ui.ViewModels;
    using Evtalix.Framework.Common;
    using Evtalix.Framework.Core;
    using Evtalix.Framework.Ui.Events;

    using Caliburn.Micro;

    #endregion

    public class ShowLogEvent : StartableUiEventBase<ShowLogEvent>
    {
        public override void Handle(ShowLogEvent message)
        {
            // Opens the window for LogViewModel through ShowSingleWindow, with null passed as its
            // argument.
            this.ShowSingleWindow<LogViewModel>(null);
        }
    }

    public class ShowSupportPageEvent : StartableUiEventBase<ShowSupportPageEvent>
    {
        public override void Handle(ShowSupportPageEvent message)
        {
            // The service is resolved from the container each time the event is handled, not held
            // in a field.
            var service = IoC.Get<IWebBrowserService>();
            service.OpenProductHelpPage();
        }
    }
}
