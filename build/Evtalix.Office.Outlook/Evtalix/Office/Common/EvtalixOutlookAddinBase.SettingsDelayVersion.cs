/*
 * Times the Outlook add-in's startup and defers its real initialization. A static Stopwatch starts
 * the first time the type is touched, and timing lines are buffered in a static list until a
 * logger exists. InternalStartup hooks the host's Startup and Shutdown events, and the Startup
 * handler arms a background DispatcherTimer using OfficeStartDelay. The timer's first tick creates
 * the logger, replays the buffered lines, runs DelayedStart, then stops the watch and empties the
 * buffer. Host callbacks such as ribbon and service requests log their entry and exit times.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Evtalix.Framework;
using Evtalix.Framework.Infrastructure;
using Evtalix.Framework.Ui;
using Caliburn.Micro;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;

namespace Evtalix.Office.Common
{
    public abstract partial class EvtalixOutlookAddinBase : OutlookAddInBase
    {
        protected EvtalixOutlookAddinBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie,
            string identifier) : base(factory, serviceProvider, primaryCookie, identifier)
        {
            // Guards the one-time delayed start in timer_Tick.
            _startLock = new object();
        }

        /// <summary>
        /// Runs before any other use of the type, so elapsed times count from the first touch of
        /// the class. TimingEnabled starts true so that early lines are kept. The capacity of 21
        /// only presizes the buffer, which can still grow.
        /// </summary>
        static EvtalixOutlookAddinBase()
        {
            TimingEnabled = true;
            watch = new Stopwatch();
            logs = new List<string>(21);
            watch.Start();
            SetExecutingAssembly();
        }

        /// <summary>
        /// Through reflection, writes this add-in's assembly into a new AppDomainManager's
        /// non-public m_entryAssembly field and installs that manager into the current AppDomain's
        /// _domainManager field. The domain then reports this assembly as its entry assembly. If a
        /// field is missing or a write fails, the exception is only buffered as a timing line.
        /// </summary>
        private static void SetExecutingAssembly()
        {
            try
            {
                Assembly assembly = typeof(EvtalixOutlookAddinBase).Assembly;

                AppDomainManager manager = new AppDomainManager();
                manager.GetType().GetField("m_entryAssembly", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(manager, assembly);

                AppDomain domain = AppDomain.CurrentDomain;
                domain.GetType().GetField("_domainManager", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(domain, manager);
            }
            catch (Exception ex)
            {
                WriteTimingLog($"An exception while set executing Assembly. Details: {ex}");
            }
        }

        public static void WriteTimingLogWithMs([CallerMemberName] string log = null, bool force = false)
        {
            WriteTimingLog($"{log} {GetElapsedMs()}");
        }

        /// <summary>
        /// Does nothing when TimingEnabled is false. Otherwise it writes to the logger once one is
        /// assigned, or buffers the line for ExecuteDelayedStart to replay.
        /// </summary>
        protected static void WriteTimingLog(string log, bool force = false)
        {
            if (!TimingEnabled)
                return;

            if (_logger != null)
            {
                _logger.Debug(log);
            }
            else
                logs.Add($"{log}");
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
        /// Returns a new plain object instead of the base result, with entry and exit timing
        /// logged.
        /// </summary>
        protected override object RequestComAddInAutomationService()
        {
            WriteTimingLog($"RequestComAddInAutomationService --> {watch.ElapsedMilliseconds}");
            try
            {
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
        /// Captures the calling thread's dispatcher, so the tick runs on that thread. For example,
        /// a delay of 3000 fires after about 3 s at Background priority, once higher-priority work
        /// on that dispatcher is drained.
        /// </summary>
        public void StartWithDelay(int delay)
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            WriteTimingLog($"Sleeping {delay} ms...");
            TimeSpan aDate = TimeSpan.FromMilliseconds(delay);
            _timer = new DispatcherTimer(aDate, DispatcherPriority.Background, timer_Tick, _dispatcher);
            _timer.Start();
        }

        /// <summary>
        /// The timer repeats until stopped. The check repeated inside the lock and the Stop call
        /// make sure the start runs once. All buffered lines have been replayed by then, so the
        /// buffer is cleared.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (!_started)
            {
                lock (_startLock)
                {
                    if (!_started)
                    {
                        _timer.Stop();
                        _started = true;
                        _logger.DoWithReport(ExecuteDelayedStart, nameof(timer_Tick));
                        watch.Stop();
                        logs.Clear();
                    }
                }
            }
        }

        private void ExecuteDelayedStart()
        {
            WriteTimingLog($"ExecuteDelayedStart() --> {watch.ElapsedMilliseconds}");

            // The logger must exist before the replay. The timing line just below already goes
            // straight to it, so it appears ahead of the replayed lines.
            InitializeLogger();
            _logger = GetLogger();

            WriteTimingLog($"ExecuteDelayedStart() _logger --> {watch.ElapsedMilliseconds}");

            foreach (string log in logs)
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
            _logger.DoAndHandleAsCriticalException(DoShutdown, nameof(ThisAddIn_Shutdown), throwException: false);
        }

        /// <summary>
        /// Records the Startup time in _ThisAddIn_Startup_metric and defers initialization. A
        /// failure while reading settings or arming the timer is shown in a message box instead of
        /// being thrown to Outlook.
        /// </summary>
        protected void ThisAddIn_Startup(object sender, EventArgs e)
        {
            WriteTimingLog($"ThisAddIn.Startup event fired at {watch.ElapsedMilliseconds}");
            _ThisAddIn_Startup_metric = watch.ElapsedMilliseconds;
            ExecuteWithMessage(() =>
            {
                StartWithDelay(EvtalixSettings.Instance.OfficeStartDelay);
            });
        }

        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            WriteTimingLog($"CreateRibbonExtensibilityObject --> {watch.ElapsedMilliseconds}");
            // Stays null if GetRibbonViewModel throws, because ExecuteWithMessage shows the error
            // and swallows it.
            IRibbonViewModel model = null;
            ExecuteWithMessage(() =>
            {
                model = GetRibbonViewModel();
            });

            WriteTimingLog($"CreateRibbonExtensibilityObject <-- {watch.ElapsedMilliseconds}");
            return model;
        }

        private void ExecuteWithMessage(System.Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                MessageBox.Show($"Addin initialization error: {exception.Message}", "Evtalix Software", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

    }
}
