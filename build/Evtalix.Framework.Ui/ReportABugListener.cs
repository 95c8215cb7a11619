using System;
using Autofac;
using Evtalix.Framework.Events;
using Evtalix.Framework.Ui.ViewModels.Common;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Opens the bug report window: on a ReportABugRequest (the ribbon's Report a bug), and for an
    /// exception nothing else handled (CommonBootstrapper, Notificator). The window's view model
    /// mails the report with the log file attached. Started with the container, like the other
    /// event handlers, so the event aggregator has it subscribed.
    /// </summary>
    public class ReportABugListener : IHandle<ReportABugRequest>, IStartable
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Subject of the bug report mail.
        /// </summary>
        public static string MailSubject => $"{EvtalixApplication.ProductName} bug report";

        void IStartable.Start() { }

        public void Handle(ReportABugRequest message)
        {
            ShowReportBugWindow(null);
        }

        /// <summary>
        /// Shows the bug report window, with the details of exception (may be null) in its text,
        /// on the application's dispatcher. An exception marked IDoNotReportABug opens nothing.
        /// </summary>
        public static void ShowReportBugWindow(Exception exception)
        {
            if (exception is IDoNotReportABug)
                return;

            _logger.DoInBackgroundApplicationDispatcher(() =>
            {
                var viewModel = IoC.Get<ReportABugViewModel>();
                viewModel.Exception = exception;
                IoC.Get<IWindowManager>().ShowWindow(viewModel);
            }, nameof(ShowReportBugWindow));
        }
    }

    public static class ReportABugListenerExt
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Runs action; an exception it throws is logged (to this class's logger when logger is
        /// null) and shown in the bug report window instead of reaching the caller.
        /// </summary>
        public static void DoWithReport(this ILogger logger, Action action, string caller = null)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                EvtalixApplication.Telemetry.TrackAsCriticalException(exception, caller);
                (logger ?? _logger).Error(exception, $"{caller}: An exception has been occurred.");
                ReportABugListener.ShowReportBugWindow(exception);
            }
        }

        /// <summary>
        /// DoWithReport that also logs how long the action took.
        /// </summary>
        public static void DoWithReportAndTiming(this ILogger logger, Action action, string caller = null)
        {
            DoWithReport(logger, () => (logger ?? _logger).DoWithTiming(action, caller), caller);
        }
    }
}
