/*
 * Runs an asynchronous action on a thread-pool task while a modal wait window is shown, centered
 * over a caller-supplied rectangle, and rethrows the action's failure once the window closes.
 * Control always reaches the UI thread first. There it builds and positions the window, starts the
 * task and attaches a continuation that closes the window. ShowDialog then blocks until that close
 * happens. Afterwards the task's outcome is inspected, and the finally block detaches the resize
 * handler and closes any window still visible.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Evtalix.Framework.Ui.Controls.WaitIndicator;
using NLog;
using Evtalix.Framework.Ui;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Execute with Ui wait-indication
    /// </summary>
    public static class UiExecuteExtensions
    {
        static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public static void ExecuteWithProgressDialog(
            this Logger logger,
            Func<Task> action,
            string loadingText,
            IntPtr ownerHandle,
            int left,
            int width,
            int top,
            int height,
            [CallerMemberName] string caller = null,
            Window wpfOwner = null)
        {
            // Window creation and ShowDialog need the UI thread, so a call from another thread is
            // replayed synchronously through the application dispatcher, which blocks the caller
            // until the whole call finishes.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(() => ExecuteWithProgressDialog(
                    logger,
                    action,
                    loadingText,
                    ownerHandle,
                    left,
                    width,
                    top,
                    height,
                    caller,
                    wpfOwner));
                return;
            }

            logger = logger ?? _logger;
            WaitWindow waitIndicator = null;

            SizeChangedEventHandler waitWindowOnSizeChanged = null;

            try
            {

                waitIndicator = new WaitWindow();
                waitIndicator.LoadingText = loadingText;

                // A native owner handle takes precedence; the WPF owner is only used when the
                // handle is zero.
                if (ownerHandle != IntPtr.Zero)
                {
                    var interop = new WindowInteropHelper(waitIndicator);
                    interop.Owner = ownerHandle;
                }
                else if (wpfOwner != null)
                {
                    waitIndicator.Owner = wpfOwner;
                }

                waitIndicator.WindowStartupLocation = WindowStartupLocation.Manual;
                // These fixed sizes only place the window before its real size is known; the
                // SizeChanged handler below recenters it with the actual size.
                waitIndicator.Left = left + (width - 190.156) / 2;
                waitIndicator.Top = top + (height - 116) / 2;

                waitWindowOnSizeChanged = (sender, eventArgs) =>
                {
                    // Example: left 100, width 800, ActualWidth 200 gives Left = 100 + (800 - 200)
                    // / 2 = 400.
                    waitIndicator.Left = left + (width - waitIndicator.ActualWidth) / 2;
                    waitIndicator.Top = top + (height - waitIndicator.ActualHeight) / 2;
                };
                waitIndicator.SizeChanged += waitWindowOnSizeChanged;

                OperationCanceledException canceledException = null;
                // The action runs off the UI thread so the dispatcher stays free to pump the modal
                // dialog.
                var task = Task.Run(async () =>
                {
                    try
                    {
                        await logger.TraceTimings(action);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                });

                // The continuation runs whether the task succeeds, faults or is canceled, so the
                // dialog is always closed and ShowDialog returns.
                task.ContinueWith(x => ExecuteExtensions.DoInBackgroundApplicationDispatcher(logger, () =>
                {
                    ReportABugListenerExt.DoWithReportAndTiming(logger, () => waitIndicator.CloseSplashScreen(), "CloseSplashScreen at " + caller);
                }));

                waitIndicator.ShowDialog();

                // Only the first inner exception is surfaced, wrapped in
                // TargetInvocationException.
                var exception = task.Exception?.InnerExceptions.FirstOrDefault();
                if (exception != null)
                {
                    throw new TargetInvocationException(exception);
                }

                if (task.IsCanceled)
                {
                    throw canceledException ?? new OperationCanceledException("Execute task is cancelled for " + caller + ".");
                }
            }
            finally
            {
                if (waitIndicator != null)
                {
                    logger.DoAndHandleAsNonCriticalException(() =>
                    {
                        if (waitWindowOnSizeChanged != null)
                        {
                            waitIndicator.SizeChanged -= waitWindowOnSizeChanged;
                            waitWindowOnSizeChanged = null;
                        }

                        // The window can still be visible here when something threw before the
                        // continuation closed it.
                        if (waitIndicator.IsVisible)
                        {
                            waitIndicator.CloseSplashScreen();
                            waitIndicator = null;
                        }

                    }, "CloseSplashScreen on exception at " + caller);
                }
            }
        }
    }
}
