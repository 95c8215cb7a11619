/*
 * Times the add-in's startup and runs the real startup later, on a dispatcher timer. A static
 * stopwatch starts when the type is first used. Timing messages are buffered in a list until a
 * logger exists, and after that they go straight to the logger. The host-facing overrides log
 * elapsed times as they enter and leave. StartWithDelay schedules timer_Tick on the current
 * dispatcher. The first tick sets up the logger, replays the buffered messages and runs
 * DelayedStart. It then stops the stopwatch and clears the buffer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Evtalix.Framework;
using Evtalix.Framework.Ui;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Outlook;
using Action = System.Action;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace Evtalix.Office.Common
{
    public abstract partial class EvtalixOutlookAddinBase:OutlookAddInBase
    {

        /// <summary>
        /// The stopwatch starts when the class is first initialized, so every elapsed value logged
        /// by this class is measured from that moment, not from the add-in constructor.
        /// </summary>
        static EvtalixOutlookAddinBase()
        {
            TimingEnabled = true;
            watch = new Stopwatch();
            logs = new List<string>(21);
            watch.Start();
        }


        protected EvtalixOutlookAddinBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier) : base(factory, serviceProvider, primaryCookie, identifier)
        {
            _startLock = new object();
        }

		



        /// <summary>
        /// When log is omitted, CallerMemberName fills it with the calling member's name, so a call
        /// from CreateRibbonObjects writes something like "CreateRibbonObjects 1234".
        /// </summary>
        public static void WriteTimingLogWithMs([CallerMemberName] string log = null, bool force = false)
        {
            WriteTimingLog($"{log} {GetElapsedMs()}");
        }

        /// <summary>
        /// Messages that arrive before ExecuteDelayedStart assigns _logger are kept in logs, in
        /// order, for later replay. When TimingEnabled is false, messages are dropped entirely.
        /// </summary>
        protected static void WriteTimingLog(string log, bool force = false)
        {
            if (!TimingEnabled)
            {
                return;
            }

            if (_logger != null)
            {
                _logger.Debug(log);
            }
            else
            {
                logs.Add($"{log}");
            }
        }

        protected static long GetElapsedMs()
        {
            return watch.ElapsedMilliseconds;
        }

        

        protected override Microsoft.Office.Tools.Ribbon.IRibbonExtension[] CreateRibbonObjects()
        {
            WriteTimingLog($"CreateRibbonObjects --> {watch.ElapsedMilliseconds}");
            try
            {
                return base.CreateRibbonObjects();
            }
            finally
            {
                WriteTimingLog($"CreateRibbonObjects <-- {watch.ElapsedMilliseconds}");
            }
        }
        
        protected override object RequestComAddInAutomationService()
        {
            WriteTimingLog($"RequestComAddInAutomationService --> {watch.ElapsedMilliseconds}");
            try
            {
                // Returns a new plain object instead of calling the base implementation, and still
                // logs entry and exit.
                return new object();
            }
            finally
            {
                WriteTimingLog($"RequestComAddInAutomationService <-- {watch.ElapsedMilliseconds}");
            }
        }
        
        protected override object RequestService(Guid serviceGuid)
        {
            WriteTimingLog($"RequestService {serviceGuid} --> {watch.ElapsedMilliseconds}");
            try
            {
                return base.RequestService(serviceGuid);
            }
            finally
            {
                WriteTimingLog($"RequestService  {serviceGuid}  <-- {watch.ElapsedMilliseconds}");
            }

        }

        /// <summary>
        /// The delay is in milliseconds, so the 4000 passed by ThisApplicationOnStartup gives a
        /// 4-second interval. The timer keeps ticking until timer_Tick stops it, and each tick runs
        /// on the dispatcher captured here.
        /// </summary>
        public void StartWithDelay(int delay)
        {
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            WriteTimingLog($"Sleeping {delay} ms...");
            var timeSpan = TimeSpan.FromMilliseconds(delay);
            _timer = new System.Windows.Threading.DispatcherTimer(timeSpan, System.Windows.Threading.DispatcherPriority.Background, timer_Tick, _dispatcher);
            
            _timer.Start();
        }
        
        /// <summary>
        /// Checks _started twice, once quickly without the lock and again inside it, so overlapping
        /// ticks run the startup only once. _started is set before the startup runs, so any later
        /// tick returns immediately.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (_started)
            {
                return;
            }
           

            lock (_startLock)
            {
                if (_started)
                {
                    return;
                }
                _timer.Stop();
                _started = true;
                _logger.DoWithReport(ExecuteDelayedStart, nameof(timer_Tick));
                // Stopping the watch freezes the elapsed values after startup. The buffer can be
                // cleared here because ExecuteDelayedStart has already replayed it.
                watch.Stop();
                logs.Clear();
            }
        }
        
        /// <summary>
        /// The logger must be created before the replay. Buffered messages are written in the order
        /// they were collected, and only then does DelayedStart run under DoWithReport.
        /// </summary>
        private void ExecuteDelayedStart()
        {
            WriteTimingLog($"ExecuteDelayedStart() --> {watch.ElapsedMilliseconds}");
            InitializeLogger();
            _logger = GetLogger();
            WriteTimingLog($"ExecuteDelayedStart() _logger --> {watch.ElapsedMilliseconds}");
            
            foreach (var log in logs)
            {
                _logger.Debug(log);
            }
            
            _logger.DoWithReport(DelayedStart, nameof(ExecuteDelayedStart));
        }

        private void ThisApplicationOnStartup()
        {
            WriteTimingLog($"ThisApplicationOnStartup() --> {watch.ElapsedMilliseconds}");
            // If scheduling throws, the user sees a message box and the exception does not reach
            // the host.
            ExecuteWithMessage(() => { StartWithDelay(4000); });
        }

        protected void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            _logger.DoAndHandleAsCriticalException(DoShutdown, nameof(ThisAddIn_Shutdown));
        }

        

        protected void ThisAddIn_Startup(object sender, EventArgs e)
        {
            WriteTimingLog($"ThisAddIn.Startup event fired at {watch.ElapsedMilliseconds}");
            // Stores the elapsed milliseconds at the moment the host raised Startup.
            _ThisAddIn_Startup_metric = watch.ElapsedMilliseconds;
        }
		
        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            WriteTimingLog($"CreateRibbonExtensibilityObject --> {watch.ElapsedMilliseconds}");
            IRibbonViewModel model = null;
            // If GetRibbonViewModel throws, the error is shown and model stays null, so null is
            // returned to the host.
            ExecuteWithMessage(() => { model = GetRibbonViewModel(); });
            WriteTimingLog($"CreateRibbonExtensibilityObject <-- {watch.ElapsedMilliseconds}");
            return model;
        }

        /// <summary>
        /// Any exception is caught and shown to the user, and the caller then carries on as if the
        /// action had finished.
        /// </summary>
        private void ExecuteWithMessage(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                MessageBox.Show($"Addin initialization error: {e.Message}", "Evtalix Software", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
    }
}
