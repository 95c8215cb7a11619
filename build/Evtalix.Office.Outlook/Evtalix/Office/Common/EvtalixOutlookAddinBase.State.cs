using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Threading;
using NLog;

namespace Evtalix.Office.Common
{
    /// <summary>
    /// The state of the add-in's start and the members the add-in itself supplies: its logger, its
    /// delayed start, its shutdown and its ribbon view model.
    /// </summary>
    public abstract partial class EvtalixOutlookAddinBase
    {
        /// <summary>
        /// Whether the timing lines of the start are written (set by the static constructor).
        /// </summary>
        protected static bool TimingEnabled;

        /// <summary>
        /// Runs from the first touch of the type until the delayed start is over; the ribbon proxy
        /// reads it for its own timing lines.
        /// </summary>
        internal static Stopwatch watch;

        /// <summary>
        /// The timing lines written before the logger exists, replayed to it by the delayed start.
        /// </summary>
        private static List<string> logs;

        private static Logger _logger;

        private readonly object _startLock;
        private DispatcherTimer _timer;
        private Dispatcher _dispatcher;
        private bool _started;

        /// <summary>
        /// Milliseconds from the first touch of the type to Outlook's Startup event.
        /// </summary>
        private long _ThisAddIn_Startup_metric;

        /// <summary>
        /// Sets up logging; the delayed start calls it before GetLogger.
        /// </summary>
        protected abstract void InitializeLogger();

        protected abstract Logger GetLogger();

        /// <summary>
        /// The add-in's start, run on Outlook's thread once the start delay is over.
        /// </summary>
        protected abstract void DelayedStart();

        protected abstract void DoShutdown();

        /// <summary>
        /// The ribbon view model, created when Office first asks for the ribbon's XML.
        /// </summary>
        protected abstract IRibbonViewModel GetRibbonViewModel();
    }
}
