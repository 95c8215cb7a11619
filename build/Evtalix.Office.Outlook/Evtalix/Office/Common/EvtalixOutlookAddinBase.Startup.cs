/*
 * Runs the startup sequence of an Outlook add-in base class. A static stopwatch starts when the
 * type initializes, and timing messages are kept in a static list until a logger exists, then
 * replayed into it. When the Startup event fires, a dispatcher timer delays the real start by 4000
 * ms, and its first tick runs ExecuteDelayedStart once, which creates the logger, flushes the
 * buffer and calls DelayedStart. Ribbon and service overrides are wrapped in entry and exit timing
 * messages. InternalStartup must be called for the Startup and Shutdown handlers to be attached.
 */
using Evtalix.Framework;
using Evtalix.Framework.Ui;
using System.Diagnostics;
using System;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NLog;
using Microsoft.Office.Tools.Ribbon;

namespace Evtalix.Office.Common
{
    public abstract partial class EvtalixOutlookAddinBase : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        /// <summary>
        /// Runs once before any instance exists, so every elapsed value in later messages is
        /// measured from type initialization.
        /// </summary>
        static EvtalixOutlookAddinBase()
        {            
            TimingEnabled = true;
            watch = new Stopwatch();
            logs = new List<string>(21);
            watch.Start();
            SetExecutingAssembly();
        }

        private static void SetExecutingAssembly()
        {
            try
            {
                // force the domain assembly to *this* assembly, not the VSTO one
                AppDomainManager domainManager = new AppDomainManager();
                // Uses reflection to set the private entry-assembly field of a new
                // AppDomainManager, then installs that manager in the current domain, so the
                // domain reports this add-in's assembly as its entry assembly. If either field
                // lookup returns null, the exception is only logged.
                var entryAssemblyfield = domainManager.GetType().GetField("m_entryAssembly", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                entryAssemblyfield.SetValue(domainManager, typeof(EvtalixOutlookAddinBase).Assembly);

                AppDomain domain = AppDomain.CurrentDomain;
                var domainManagerField = domain.GetType().GetField("_domainManager", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                domainManagerField.SetValue(domain, domainManager);
            }
            catch (Exception ex)
            {
                WriteTimingLog($"An exception while set executing Assembly. Details: {ex}");
            }
        }

        protected EvtalixOutlookAddinBase(Microsoft.Office.Tools.Outlook.Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
            : base(factory, serviceProvider, primaryCookie, identifier)
        {
            _startLock = new object();
        }

        public static void WriteTimingLogWithMs([CallerMemberName] string log = null, bool force = false)
        {
            // Puts the elapsed time after the caller's name; for example, a call from
            // ThisAddIn_Startup at 1250 ms writes "ThisAddIn_Startup 1250".
            WriteTimingLog($"{log} {GetElapsedMs()}");
        }

        protected internal static void WriteTimingLog(string log, bool force = false)
        {
            // When TimingEnabled is false, the message is dropped and never buffered.
            if (!TimingEnabled) { return; }

            // Until ExecuteDelayedStart assigns _logger, messages are buffered, with null stored
            // as an empty string. After that they go straight to Debug.
            if (_logger != null)
            {
                _logger.Debug(log);
            }
            else
            {
                logs.Add(log ?? "");
            }
        }

        protected static long GetElapsedMs()
        {
            return watch.ElapsedMilliseconds;
        }

        protected override IRibbonExtension[] CreateRibbonObjects()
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

        /// <summary>
        /// https://www.add-in-express.com/forum/read.php?FID=5&TID=11273
        /// problem with Edit Edit Signature button disabling
        /// </summary>
        protected override object RequestComAddInAutomationService()
        {
            WriteTimingLog($"RequestComAddInAutomationService --> {watch.ElapsedMilliseconds}");
            try
            {
                // Returns a new plain object instead of calling the base implementation.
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
        /// https://www.add-in-express.com/forum/read.php?FID=5&TID=14857
        /// </summary>
        public void StartWithDelay(int delay)
        {
            // Captures the current thread's dispatcher, so the timer ticks on this thread at
            // Background priority, after pending higher-priority work.
            _dispatcher = Dispatcher.CurrentDispatcher;
            WriteTimingLog($"Sleeping {delay} ms...");
            TimeSpan time = TimeSpan.FromMilliseconds(delay);
            _timer = new DispatcherTimer(
                time, DispatcherPriority.Background, new EventHandler(timer_Tick), _dispatcher);
            _timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // The check is repeated inside the lock so the start body runs at most once. After
            // that, the outer check skips locking on any later tick.
            if (!_started)
            {
                lock (_startLock)
                {
                    if (!_started)
                    {
                        _timer.Stop();
                        _started = true;
                        _logger.DoWithReport(ExecuteDelayedStart, "timer_Tick");
                        // At this point _logger is set, so the buffer has been replayed and is no
                        // longer written to, and it can be cleared.
                        watch.Stop();
                        logs.Clear();
                    }
                }
            }
        }

        private void ExecuteDelayedStart()
        {
            WriteTimingLog($"ExecuteDelayedStart() --> {watch.ElapsedMilliseconds}");
            InitializeLogger();
            _logger = GetLogger();
            WriteTimingLog($"ExecuteDelayedStart() _logger --> {watch.ElapsedMilliseconds}");
            // Replays buffered messages in the order they were written, including the two written
            // earlier in this method.
            foreach (var log in logs)
            {
                _logger.Debug(log);
            }
            _logger.DoWithReport(DelayedStart, nameof(ExecuteDelayedStart));
        }

        protected void InternalStartup()
        {
            WriteTimingLog($"InternalStartup() --> {watch.ElapsedMilliseconds}");
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        protected void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            // Assumes startup has run, because _logger stays null until ExecuteDelayedStart
            // assigns it.
            _logger.DoAndHandleAsCriticalException(DoShutdown, nameof(ThisAddIn_Shutdown));
        }

        protected void ThisAddIn_Startup(object sender, EventArgs e)
        {
            WriteTimingLog($"ThisAddIn.Startup event fired at {watch.ElapsedMilliseconds}");
            // Keeps the elapsed time at which Startup fired as a metric for later use.
            _ThisAddIn_Startup_metric = watch.ElapsedMilliseconds;
            ExecuteWithMessage(() =>
            {
                StartWithDelay(4000);
            });
        }

        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            WriteTimingLog($"CreateRibbonExtensibilityObject --> {watch.ElapsedMilliseconds}");
            Microsoft.Office.Core.IRibbonExtensibility result = null;
            // If the proxy constructor throws, the user sees a message box and null is returned as
            // the ribbon object.
            ExecuteWithMessage(() =>
            {
                result = new RibbonExtensibilityProxy(GetRibbonViewModel);
            });
            WriteTimingLog($"CreateRibbonExtensibilityObject <-- {watch.ElapsedMilliseconds}");
            return result;
        }

        internal static void ExecuteWithMessage(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // Only the exception message is shown, and the exception is not rethrown, so the
                // caller continues.
                System.Windows.MessageBox.Show($"Addin initialization error: {e.Message}",
                    "Evtalix Software", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
            }
        }
    }
}
