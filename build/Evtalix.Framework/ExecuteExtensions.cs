/*
 * Provides ILogger extension helpers that run a delegate with exception handling, telemetry,
 * timing checks, UI-thread dispatch or memory estimates. Non-critical helpers report failures
 * through TrackAsNonCriticalException and a Warn log, then swallow them. Critical helpers report
 * through TrackUnhandledException and an Error log, and rethrow only when throwException is set.
 * Timing goes through TraceTimings, whose finally block calls the private checkTimings. That
 * method logs an Error and sends a request telemetry entry when a call is slow. The dispatcher
 * helpers hand the action to Caliburn's PlatformProvider, wrapped in the critical handler, so
 * failures are handled on the UI thread.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Framework
{
    /// <summary>
    /// Every public member here is an extension on ILogger, so it is called as
    /// logger.DoAndHandle…(…). The caller name is filled in by CallerMemberName and becomes the
    /// label in logs and telemetry.
    /// </summary>
    public static class ExecuteExtensions
    {
        /// <summary>
        /// Compiled only into DEBUG builds; calls vanish from release builds, so the warning is a
        /// development aid only.
        /// </summary>
        [Conditional("DEBUG")]
        public static void RequireBackgoundThread(this ILogger logger, [CallerMemberName] string caller = null)
        {
            // A WPF UI thread runs in a single-threaded apartment while thread-pool threads do
            // not, so an STA apartment is taken as a sign the caller is on a UI thread. Only a
            // warning is logged; the caller goes on running.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
                logger.Warn(caller + ": STA thread detected!");
        }

        /// <summary>
        /// Success goes through DoWithTiming and writes a Debug line with the duration. Any
        /// exception is swallowed and reported as non-critical, and no duration is logged for a
        /// failed call.
        /// </summary>
        [DebuggerStepThrough]
        public static void DoWithLogAndTiming(this ILogger logger, Action action, [CallerMemberName] string caller = null)
        {
            try
            {
                DoWithTiming(logger, action, caller);
            }
            catch (Exception exception)
            {
                EvtalixApplication.Telemetry.TrackAsNonCriticalException(exception, caller);
                logger?.Warn(exception, $"{caller}: A non critical exception has been occurred.");
            }
        }

        /// <summary>
        /// With checkTimings set, the action runs through TraceTimings with its default 400 ms
        /// threshold. The slow-call check therefore also runs when the action throws, before the
        /// exception is swallowed here.
        /// </summary>
        [DebuggerStepThrough]
        public static void DoAndHandleAsNonCriticalException(this ILogger logger, Action action, [CallerMemberName] string caller = null, bool checkTimings = false)
        {
            try
            {
                if (checkTimings)
                    TraceTimings(logger, () => action.Invoke(), caller: caller);
                else 
                    action.Invoke();
            }
            catch (Exception exception)
            {
                EvtalixApplication.Telemetry.TrackAsNonCriticalException(exception, caller);
                logger?.Warn(exception, $"{caller}: A non critical exception has been occurred.");
            }
        }

        /// <summary>
        /// The action is queued on the current task scheduler and the method returns at once. The
        /// returned task is discarded, so the caller never learns whether the action finished or
        /// failed. Failures reach only telemetry and the Warn log.
        /// </summary>
        [DebuggerStepThrough]
        public static void DoAndHandleAsNonCriticalExceptionInBackground(this ILogger logger, Action action, [CallerMemberName] string caller = null, bool checkTimings = false)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    action.Invoke();
                }
                catch (Exception exception)
                {
                    EvtalixApplication.Telemetry.TrackAsNonCriticalException(exception, caller);
                    logger?.Warn(exception, $"{caller}: A non critical exception has been occurred.");
                }
            });
        }

        /// <summary>
        /// On failure this returns default(T), e.g. null for a reference type or 0 for int. A
        /// caller cannot tell a swallowed exception from an action that really returned that value.
        /// </summary>
        [DebuggerStepThrough]
        public static T DoAndHandleAsNonCriticalException<T>(this ILogger logger, Func<T> action, [CallerMemberName] string caller = null, bool checkTimings = false)
        {
            try
            {
                if(checkTimings)
                    return TraceTimings(logger, () => action.Invoke(), caller: caller);
                return action.Invoke();
            }
            catch (Exception exception)
            {
                EvtalixApplication.Telemetry.TrackAsNonCriticalException(exception, caller);
                logger?.Warn(exception, $"{caller}: A non critical exception has been occurred.");
            }
            return default(T);
        }

        /// <summary>
        /// The bare throw rethrows the original exception with its stack trace. Without
        /// throwException the method returns normally after logging, as if the action had
        /// succeeded.
        /// </summary>
        [DebuggerStepThrough]
        public static void DoAndHandleAsCriticalException(this ILogger logger, Action action, [CallerMemberName] string caller = null, bool throwException = false, bool checkTimings = false)
        {
            try
            {
                if (checkTimings)
                    TraceTimings(logger, () => action.Invoke(), caller: caller);
                else
                    action.Invoke();
            }
            catch (Exception exception)
            {
                EvtalixApplication.Telemetry.TrackUnhandledException(exception, caller);
                logger?.Error(exception, $"{caller}: An exception has been occurred.");
                if (throwException) throw;
            }
        }

        /// <summary>
        /// With throwException, the action (or its timing wrapper) goes to OnUIThread unwrapped, so
        /// an exception from it can reach this catch and be rethrown. Otherwise
        /// DoInApplicationDispatcher wraps it in the critical handler on the UI thread, and this
        /// catch sees only failures of the dispatch itself.
        /// </summary>
        [DebuggerStepThrough]
        public static void DoAndHandleAsCriticalExceptionInDispatcher(this ILogger logger, Action action, [CallerMemberName] string caller = null, bool throwException = false, bool checkTimings = false)
        {
            try
            {
                if (throwException)
                    PlatformProvider.Current.OnUIThread(checkTimings
                        ? (Action)delegate { TraceTimings(logger, () => action.Invoke(), caller: caller); }
                        : action);
                else if (checkTimings)
                    DoInApplicationDispatcher(logger,
                        delegate { TraceTimings(logger, () => action.Invoke(), caller: caller); }, caller);
                else
                    DoInApplicationDispatcher(logger, action, caller);
            }
            catch (Exception exception)
            {
                EvtalixApplication.Telemetry.TrackUnhandledException(exception, caller);
                logger?.Error(exception, $"{caller}: An exception has been occurred.");
                if (throwException) throw;
            }
        }

        /// <summary>
        /// BeginOnUIThread only queues the work, so action failures are handled on the UI thread
        /// later. throwException applies only to exceptions raised while queuing.
        /// </summary>
        [DebuggerStepThrough]
        public static void DoAndHandleAsCriticalExceptionInBackgroundDispatcher(this ILogger logger, Action action, [CallerMemberName] string caller = null, bool throwException = false, bool checkTimings = false)
        {
            try
            {
                if (checkTimings)
                    DoInBackgroundApplicationDispatcher(logger,
                    delegate { TraceTimings(logger, () => action.Invoke(), caller: caller); }, caller);
                else
                    DoInBackgroundApplicationDispatcher(logger, action, caller);
            }
            catch (Exception exception)
            {
                EvtalixApplication.Telemetry.TrackUnhandledException(exception, caller);
                logger?.Error(exception, $"{caller}: An exception has been occurred.");
                if (throwException) throw;
            }
        }

        /// <summary>
        /// The finally block always checks the total awaited time against 400 ms, whether or not
        /// checkTimings is set. With checkTimings, TraceTimings&lt;Task&gt; also times only how
        /// long the action took to return its task. Example: a task returned after 5 ms that
        /// completes after 600 ms is reported once, by the finally check.
        /// </summary>
        [DebuggerStepThrough]
        public static async Task DoAndHandleAsCriticalExceptionAsync(this ILogger logger, Func<Task> action, [CallerMemberName] string caller = null, bool throwException = false, bool checkTimings = false)
        {
            // The stopwatch starts before the try, so the measured time covers the whole await,
            // including runs that end in an exception.
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                if (checkTimings)
                    await TraceTimings(logger, () => action.Invoke(), caller: caller);
                else
                    await action.Invoke();
            }
            catch (Exception exception)
            {
                EvtalixApplication.Telemetry.TrackUnhandledException(exception, caller);
                logger?.Error(exception, $"{caller}: An exception has been occurred.");
                if (throwException) throw;
            }
            finally
            {
                sw.Stop();
                // The logger is used without a null check here, unlike the other helpers.
                logger.checkTimings(sw, caller);
            }
        }

        /// <summary>
        /// With throwException false, a failure yields default(T) after the Error log and
        /// telemetry, the same as the non-critical generic overload except for severity.
        /// </summary>
        [DebuggerStepThrough]
        public static T DoAndHandleAsCriticalException<T>(this ILogger logger, Func<T> action, [CallerMemberName] string caller = null, bool throwException = false, bool checkTimings = false)
        {
            try
            {
                if (checkTimings)
                    return TraceTimings(logger, () => action.Invoke(), caller: caller);
                return action.Invoke();
            }
            catch (Exception exception)
            {
                EvtalixApplication.Telemetry.TrackUnhandledException(exception, caller);
                logger?.Error(exception, $"{caller}: An exception has been occurred.");
                if (throwException) throw;
            }
            return default(T);
        }

        [DebuggerStepThrough]
        public static void DoAndHandleAsCriticalExceptionInBackground(this ILogger logger, Action action, [CallerMemberName] string caller = null, bool throwException = false, bool checkTimings = false)
        {
            // LongRunning hints at a dedicated thread; a rethrow here faults only the discarded
            // task and never reaches the caller.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The timing check runs on the background thread, so a slow call is logged
                    // from there and not on the thread that started it.
                    if (checkTimings)
                        TraceTimings(logger, () => action.Invoke(), caller: caller);
                    else
                        action.Invoke();
                }
                catch (Exception exception)
                {
                    EvtalixApplication.Telemetry.TrackUnhandledException(exception, caller);
                    logger?.Error(exception, $"{caller}: An exception has been occurred.");
                    if (throwException) throw;
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// The action runs synchronously on the calling thread. The logger is not used, and any
        /// exception goes straight to the caller.
        /// </summary>
        [DebuggerStepThrough]
        public static void DoWithWaitCursor(this ILogger logger, Action action)
        {
            action.Invoke();
        }

        /// <summary>
        /// The returned task is neither awaited nor kept. Exceptions thrown before the action's
        /// first await reach the caller; later ones stay inside the unobserved task.
        /// </summary>
        [DebuggerStepThrough]
        public static void DoWithWaitCursorInBackround(this ILogger logger, Func<Task> action)
        {
            action.Invoke();
        }

        /// <summary>
        /// Forwards to DoWithWaitCursorInBackround, so the Task from the action is dropped in the
        /// same way.
        /// </summary>
        [Obsolete("Use DoWithWaitCursorInBackround for Tasks")]
        public static void DoWithWaitCursor(this ILogger logger, Func<Task> action)
        {
            DoWithWaitCursorInBackround(logger, action);
        }

        [DebuggerStepThrough]
        public static void TraceAction(this ILogger logger, string action = "", [CallerMemberName] string caller = null)
        {
            // Written at Trace level as "caller action", e.g. "Save started" for
            // TraceAction("started") called from Save.
            logger?.Trace("{0} {1}", caller, action);
        }

        [DebuggerStepThrough]
        public static void TraceCall(this ILogger logger, [CallerMemberName] string caller = null)
        {
            logger?.Trace("{0} call.", caller);
        }

        /// <summary>
        /// The Debug line is written only after the action returns, so a throwing action logs
        /// nothing here. Its exception propagates after the stopwatch is stopped.
        /// </summary>
        [DebuggerStepThrough]
        public static void DoWithTiming(this ILogger logger, Action action, [CallerMemberName] string caller = null)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                action.Invoke();
                logger?.Debug("{0}() finished in {1} ms.", caller, stopwatch.ElapsedMilliseconds);
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        /// <summary>
        /// checkTimings runs in the finally block, so a slow action is reported even when it
        /// throws. The exception then still propagates to the caller.
        /// </summary>
        public static void TraceTimings(this ILogger logger, Action action, int? timeOutMs = null, [CallerMemberName] string caller = null)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                action.Invoke();
            }
            finally
            {
                stopwatch.Stop();
                logger.checkTimings(stopwatch, caller, timeOutMs);
            }
        }

        /// <summary>
        /// For a Func that returns a Task, only the time to produce the task is measured, not the
        /// time until it completes.
        /// </summary>
        public static T TraceTimings<T>(this ILogger logger, Func<T> action, int? timeOutMs = null, [CallerMemberName] string caller = null)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                return action.Invoke();
            }
            finally
            {
                stopwatch.Stop();
                logger.checkTimings(stopwatch, caller, timeOutMs);
            }
        }

        /// <summary>
        /// This is an extension method and handles a null logger through the null-conditional call.
        /// The telemetry request is sent whether or not a logger exists.
        /// </summary>
        private static void checkTimings(this ILogger logger, Stopwatch stopwatch, string caller, int? timeOutMs = null)
        {
            // A null threshold defaults to 400 ms; the check is inclusive, so exactly 400 ms
            // counts as too slow.
            timeOutMs = timeOutMs ?? 400;

            if (stopwatch.ElapsedMilliseconds >= timeOutMs)
            {
                logger?.Error("{0}() validation failed: execution time is {1} ms.", caller, stopwatch.ElapsedMilliseconds);
                // Slow calls are sent as a request named after the caller, e.g. "timing/of/Save".
                EvtalixApplication.Telemetry.TrackRequest($"timing/of/{caller}", DateTime.Now, stopwatch.Elapsed, "N/A", true);
            }
        }

        /// <summary>
        /// Errors are reported under the name Do, not the caller. Dispatcher.Invoke blocks until
        /// the UI thread has run the wrapped action.
        /// </summary>
        private static void Do(this Dispatcher dispatcher, Action action, ILogger logger, [CallerMemberName] string caller = null)
        {
            // When already on the UI thread the action runs inline; calling Invoke from there is
            // skipped.
            if (dispatcher.CheckAccess())
                logger.DoAndHandleAsCriticalException(action, nameof(Do));
            else
                dispatcher.Invoke(
                    delegate
                    {
                        logger.DoAndHandleAsCriticalException(action, nameof(Do));
                    });
        }

        /// <summary>
        /// The caller argument is unused; errors are always reported under the name DoAsync.
        /// </summary>
        private static async Task DoAsync(this Dispatcher dispatcher, Action action, ILogger logger, [CallerMemberName] string caller = null)
        {
            if (dispatcher.CheckAccess())
                logger.DoAndHandleAsCriticalException(action, nameof(DoAsync));
            else
                await dispatcher.InvokeAsync(
                    delegate
                    {
                        logger.DoAndHandleAsCriticalException(action, nameof(DoAsync));
                    });
        }

        private static async Task DoAsync(this Dispatcher dispatcher, Func<Task> action, ILogger logger, [CallerMemberName] string caller = null)
        {
            // On the UI thread the async handler is awaited directly, so its work starts inline
            // before control returns.
            if (dispatcher.CheckAccess())
                await logger.DoAndHandleAsCriticalExceptionAsync(action, nameof(DoAsync));
            else
                await await dispatcher.InvokeAsync(() => logger.DoAndHandleAsCriticalExceptionAsync(action, nameof(DoAsync)));
        }

        private static void DoInBackground(this Dispatcher dispatcher, Action action, ILogger logger, [CallerMemberName] string caller = null)
        {
            // Off the UI thread BeginInvoke only queues the action, so errors are handled there
            // and not seen by the caller.
            if (dispatcher.CheckAccess())
                logger.DoAndHandleAsCriticalException(action, nameof(DoInBackground));
            else
                dispatcher.BeginInvoke(
                    delegate
                    {
                        logger.DoAndHandleAsCriticalException(action, nameof(DoInBackground));
                    });
        }

        // The UI thread is reached through Caliburn's platform provider, which the bootstrapper binds
        // to the application's dispatcher; before that, and where no WPF application runs, the
        // default provider runs the work on the calling thread. OnUIThread waits for the work,
        // BeginOnUIThread only queues it, and the async forms' task ends when the work has run.
        public static void DoInApplicationDispatcher(this ILogger logger, Action action, [CallerMemberName] string caller = null)
        {
            // Failures are reported under the name Do, whatever the caller passed.
            PlatformProvider.Current.OnUIThread(() => logger.DoAndHandleAsCriticalException(action, nameof(Do)));
        }

        public static void DoInBackgroundApplicationDispatcher(this ILogger logger, Action action, [CallerMemberName] string caller = null)
        {
            // Failures are reported under the name DoInBackground. The method returns before the
            // action has run.
            PlatformProvider.Current.BeginOnUIThread(() => logger.DoAndHandleAsCriticalException(action, nameof(DoInBackground)));
        }

        public static bool CheckUiThreadAccess(this ILogger logger)
        {
            // This goes to Application.Current directly rather than through PlatformProvider, so
            // it needs a running WPF Application. Application.Current is null otherwise, and
            // reading Dispatcher then throws a NullReferenceException.
            return Application.Current.Dispatcher.CheckAccess();
        }

        public static Task DoInApplicationDispatcherAsync(this ILogger logger, Action action, [CallerMemberName] string caller = null)
        {
            // The returned task completes after the wrapped action has run on the UI thread.
            // Failures are already handled there, so they do not fault this task.
            return PlatformProvider.Current.OnUIThreadAsync(() => logger.DoAndHandleAsCriticalException(action, nameof(DoAsync)));
        }

        public static async Task DoInApplicationDispatcherAsync(this ILogger logger, Func<Task> action, [CallerMemberName] string caller = null)
        {
            Task task = null;
            // task is assigned inside the UI-thread callback. Awaiting OnUIThreadAsync first
            // ensures the callback has run before task is read.
            await PlatformProvider.Current.OnUIThreadAsync(() => task = logger.DoAndHandleAsCriticalExceptionAsync(action, nameof(DoAsync)));
            // The second await waits for the async work itself. The first one only covers starting
            // it on the UI thread.
            await task;
        }

        public static void TraceMemoryUsage(this ILogger logger, bool collect = false, [CallerMemberName] string caller = null)
        {
            // With collect set, a full collection runs before reading, so the figure excludes
            // garbage that is already unreachable.
            long totalMemory = GC.GetTotalMemory(collect);
            // Always rounds up by one: 0 bytes gives 1 MB, 3 MB exactly gives 4 MB.
            int estimatedUsageInMB = (int) (1 + (totalMemory >> 20));
            logger.Debug($"call {caller}. Total Memory allocated: {totalMemory} bytes, rounded to {estimatedUsageInMB} MB.");
        }

        public static void DoAndEstimateMemoryUsage(this ILogger logger, Action action, [CallerMemberName] string caller = null)
        {
            // The value is only logged, not returned, so callers get the estimate only through the
            // Debug log.
            int estimatedUsageInMB = 0;
            // Forcing a full collection first makes the baseline exclude garbage left by earlier
            // work.
            long memBefore = GC.GetTotalMemory(true);
            // This baseline truncates while the final estimate adds one. Example: 3,000,000 bytes
            // logs 2 MB here, since 3,000,000 / 1,048,576 ≈ 2.86.
            logger.Debug($"call {caller}. Total Memory allocated: {memBefore} bytes, rounded to {memBefore/1024/1024} MB.");
            try
            {
                action.Invoke();
            }
            finally
            {
                // No collection here, so the after value includes garbage the action left behind
                // and allocations by other threads. The estimate is an upper-bound style figure,
                // not memory retained.
                long memAfter = GC.GetTotalMemory(false);
                long memUsed = memAfter - memBefore;

                // A collection during the action can make the after value smaller; the estimate
                // then falls back to 1 MB of bytes.
                if (memUsed < 0)
                {
                    logger.Warn("GC's occurred while measuring memory usage.  Results are incorrect.");
                    memUsed = 1048576; //1MB * 1024KB * 1024Bytes
                }

                // With the fallback 1048576 bytes this gives 2 MB.
                estimatedUsageInMB = (int)(1 + (memUsed >> 20));
                logger.Debug($"Memory usage estimate of '{caller}' call: {memUsed} bytes, rounded to {estimatedUsageInMB} MB");
            }
        }

        public static async Task DoAndEstimateMemoryUsage(this ILogger logger, Func<Task> action, [CallerMemberName] string caller = null)
        {
            int estimatedUsageInMB = 0;
            // No baseline is logged in this async overload. The measurement spans every await, so
            // allocations by unrelated work that runs meanwhile are counted too.
            long memBefore = GC.GetTotalMemory(true);
            try
            {
                await action.Invoke();
            }
            finally
            {
                long memAfter = GC.GetTotalMemory(false);
                long memUsed = memAfter - memBefore;   

                // As in the synchronous overload, a negative difference falls back to 1 MB, which
                // the formula below reports as 2 MB.
                if (memUsed < 0)
                    {
                        logger.Warn("GC's occurred while measuring memory usage.  Results are incorrect.");
                        memUsed = 1048576; //1MB * 1024KB * 1024Bytes
                    }

                    estimatedUsageInMB = (int) (1 + (memUsed >> 20));
                    logger.Debug($"Memory usage estimate of '{caller}': {memUsed} bytes, rounded to {estimatedUsageInMB} MB");           
            }
        }
    }
}
