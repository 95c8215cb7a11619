/*
 * Times and defers the startup of an Outlook add-in, with one clock started when the class is
 * first used. Timing messages are written through WriteTimingLog, which keeps them in a static
 * list until a logger exists and sends them straight to it afterwards. The Startup handler wired
 * by InternalStartup subscribes to Application.Idle. The first Idle event runs the deferred start
 * exactly once under a lock: it creates the logger, replays the buffered messages, calls
 * DelayedStart and stops the clock. The ribbon and service overrides only add timing entries
 * around the base behaviour, and ExecuteWithMessage turns startup exceptions into a warning box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Evtalix.Framework;
using Evtalix.Framework.Ui;
using Evtalix.Office.Outlook;
using Microsoft.Office.Tools.Outlook;
using NLog;
#pragma warning disable 618

namespace Evtalix.Office.Common
{
    public abstract partial class EvtalixOutlookAddinBase : OutlookAddInBase
    {
        /// <summary>
        /// Runs once, before any member of the class is used, so every elapsed time below is
        /// measured from this point.
        /// </summary>
        static EvtalixOutlookAddinBase()
        {
            TimingEnabled = true;
            watch = new Stopwatch();
            logs = new List<string>(21);
            watch.Start();
            // Comes after watch and logs are assigned because its catch block calls
            // WriteTimingLog, which needs both.
            SetExecutingAssembly();
        }

        /// <summary>
        /// Uses reflection to put a new AppDomainManager, whose private entry-assembly field points
        /// at this add-in's assembly, into the current AppDomain. Any failure, such as a field that
        /// is not found, is caught and only logged.
        /// </summary>
        private static void SetExecutingAssembly()
        {
            try
            {
                var executingAssembly = typeof(EvtalixOutlookAddinBase).Assembly;
                var domainManager = new AppDomainManager();
                var entryAssemblyfield = domainManager.GetType().GetField("m_entryAssembly", BindingFlags.Instance | BindingFlags.NonPublic);
                entryAssemblyfield.SetValue(domainManager, executingAssembly);

                var domain = AppDomain.CurrentDomain;
                var domainManagerField = domain.GetType().GetField("_domainManager", BindingFlags.Instance | BindingFlags.NonPublic);
                domainManagerField.SetValue(domain, domainManager);
            }
            catch (Exception ex)
            {
                WriteTimingLog($"An exception while set executing Assembly. Details: {ex}", false);
            }
        }

        /// <summary>
        /// Each instance gets its own start lock and WpfAppManager. The clock and the log buffer
        /// are static and shared.
        /// </summary>
        protected EvtalixOutlookAddinBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
            : base(factory, serviceProvider, primaryCookie, identifier)
        {
            WpfAppManager = new WpfAppManager();
            _startLock = new object();
        }

        public static void WriteTimingLogWithMs([CallerMemberName]string log = null, bool force = false)
        {
            WriteTimingLog($"{log} {GetElapsedMs()}", false);
        }

        /// <summary>
        /// Until ExecuteDelayedStart assigns _logger, messages are buffered with the elapsed
        /// milliseconds and the thread name. After that they go straight to Debug and are not
        /// buffered.
        /// </summary>
        protected internal static void WriteTimingLog(string log, bool force = false)
        {
            if (!TimingEnabled)
            {
                return;
            }

            if (_logger != null)
            {
                _logger.Debug(log);
                return;
            }

            logs.Add(string.Format("{0} [{1}] INIT {2}", watch.ElapsedMilliseconds, Thread.CurrentThread?.Name, log));
        }

        protected static long GetElapsedMs()
        {
            return watch.ElapsedMilliseconds;
        }

        protected override global::Microsoft.Office.Tools.Ribbon.IRibbonExtension[] CreateRibbonObjects()
        {
            WriteTimingLog($"CreateRibbonObjects --> {watch.ElapsedMilliseconds}", false);
            try
            {
                return base.CreateRibbonObjects();
            }
            finally
            {
                WriteTimingLog($"CreateRibbonObjects <-- {watch.ElapsedMilliseconds}", false);
            }
        }

        protected override object RequestComAddInAutomationService()
        {
            WriteTimingLog($"RequestComAddInAutomationService --> {watch.ElapsedMilliseconds}", false);
            try
            {
                // Returns a new plain object instead of calling the base implementation.
                return new object();
            }
            finally
            {
                WriteTimingLog($"RequestComAddInAutomationService <-- {watch.ElapsedMilliseconds}", false);
            }
        }

        protected override object RequestService(Guid serviceGuid)
        {
            WriteTimingLog($"RequestService {serviceGuid} --> {watch.ElapsedMilliseconds}", false);
            try
            {
                return base.RequestService(serviceGuid);
            }
            finally
            {
                WriteTimingLog($"RequestService  {serviceGuid}  <-- {watch.ElapsedMilliseconds}", false);
            }
        }

        /// <summary>
        /// Only subscribes to Application.Idle. The start itself happens in Application_Idle.
        /// </summary>
        public void StartWithDelay(int delay)
        {
            WriteTimingLog("Waiting for idle state...", false);
            TimeSpan.FromMilliseconds(delay);
            Application.Idle += Application_Idle;
        }


        /// <summary>
        /// Idle can fire many times. The WPF application is created before the start check, and
        /// DelayedStartCallback unsubscribes the handler after the first run.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            WriteTimingLog("Application_Idle fired.", false);
            WpfAppManager.CreateWindowsApplication();
            DelayedStartCallback();
        }
        private void DelayedStartCallback()
        {
            // Double-checked locking: the outer test skips the lock once started, and the inner
            // test stops two callers that reach the lock together from both starting.
            if (!_started)
            {
                lock (_startLock)
                {
                    if (!_started)
                    {
                        _started = true;
                        Application.Idle -= Application_Idle;
                        _logger.DoWithReport(ExecuteDelayedStart, "DelayedStartCallback");
                        // Stopping the clock and clearing the buffer are safe here because _logger
                        // is now set, so later timing messages bypass the list.
                        watch.Stop();
                        logs.Clear();
                    }
                }
            }
        }

        private void ExecuteDelayedStart()
        {
            WriteTimingLog($"ExecuteDelayedStart() --> {watch.ElapsedMilliseconds}", false);

            // The logger must exist before the buffered messages below are replayed. From this
            // line on, WriteTimingLog writes directly to _logger.
            InitializeLogger();
            _logger = GetLogger();
            Evtalix.Office.Common.RibbonViewModelBase.__logger = Office.Common.RibbonViewModelBase.__logger = LogManager.GetLogger("RibbonViewModel");

            WriteTimingLog($"ExecuteDelayedStart() _logger --> {watch.ElapsedMilliseconds}", false);

            foreach (var item in logs)
            {
                _logger.Debug(item);
            }

            DelayedStart();
        }

        protected void InternalStartup()
        {
            WriteTimingLog($"InternalStartup() --> {watch.ElapsedMilliseconds}", false);
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        protected void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            _logger.DoAndHandleAsCriticalException(DoShutdown, "ThisAddIn_Shutdown");
        }

        /// <summary>
        /// Records the elapsed time at which Startup fired, then only schedules the deferred start,
        /// so this handler returns quickly.
        /// </summary>
        protected void ThisAddIn_Startup(object sender, EventArgs e)
        {
            WriteTimingLog($"ThisAddIn.Startup event fired at {watch.ElapsedMilliseconds}", false);
            _ThisAddIn_Startup_metric = watch.ElapsedMilliseconds;
            ExecuteWithMessage(() => StartWithDelay(7000));
            WriteTimingLog($"ThisAddIn.Startup event exit at {watch.ElapsedMilliseconds}", false);
        }


        protected override global::Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            WriteTimingLog($"CreateRibbonExtensibilityObject --> {watch.ElapsedMilliseconds}", false);
            global::Microsoft.Office.Core.IRibbonExtensibility ribbon = null;

            // If the proxy constructor throws, the user sees a warning and null is returned as the
            // ribbon object.
            ExecuteWithMessage(() => ribbon = new RibbonExtensibilityProxy(GetRibbonViewModel));

            WriteTimingLog($"CreateRibbonExtensibilityObject <-- {watch.ElapsedMilliseconds}", false);
            return ribbon;
        }

        /// <summary>
        /// Catches every exception from the action and shows only its Message. Nothing is rethrown,
        /// so callers carry on as if the action succeeded.
        /// </summary>
        internal static void ExecuteWithMessage(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Addin initialization error: {ex.Message}", "Evtalix Software", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
