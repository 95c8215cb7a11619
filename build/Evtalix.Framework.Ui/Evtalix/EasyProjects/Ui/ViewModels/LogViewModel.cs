/*
 * Feeds log events from a ReactiveTarget to a view: while the screen is active, events at or above
 * MinLogLevel are gathered into 300 ms batches, each batch replaces Log, and the last event's text
 * becomes LogProgressFormattedMessage. OnActivate creates the subscription and OnDeactivate
 * disposes it. The parameterless constructor fills Log with three fixed sample entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.Framework.Infrastructure;
using NLog;

namespace Evtalix.EasyProjects.Ui.ViewModels
{
    using System.Reactive.Disposables;
    using System.Reactive.Linq;

    public class LogViewModel : Framework.Ui.ViewModelBase
    {
        private readonly ReactiveTarget _reactiveTarget;
        private IList<Tuple<LogEventInfo, string>> _log;
        private string _logProgressFormattedMessage;
        /// <summary>
        /// The filter reads this field for each event, so a derived class can change it while
        /// subscribed.
        /// </summary>
        protected LogLevel MinLogLevel = LogLevel.Debug;
        private CompositeDisposable _subsription;

        public IList<Tuple<LogEventInfo, string>> Log
        {
            get { return _log; }
            set
            {
                // Compares references, so assigning the same list instance raises no change
                // notification.
                if (_log == value)
                {
                    return;
                }
                _log = value;
                NotifyOfPropertyChange(() => Log);
            }
        }

        public string LogProgressFormattedMessage
        {
            get { return _logProgressFormattedMessage; }
            set
            {
                if (string.Equals(_logProgressFormattedMessage, value, StringComparison.Ordinal))
                {
                    return;
                }
                _logProgressFormattedMessage = value;
                NotifyOfPropertyChange(() => LogProgressFormattedMessage);
            }
        }

        //Sample Data for design
        public LogViewModel() : base(true)
        {
            Log = new List<Tuple<LogEventInfo, string>>();
            Log.Add(new Tuple<LogEventInfo, string>(new LogEventInfo(LogLevel.Info, "logger", "Lorem ipsum"),
                "Lorem ipsum"));
            Log.Add(new Tuple<LogEventInfo, string>(new LogEventInfo(LogLevel.Debug, "logger", "Lorem ipsum"),
                "Lorem ipsum"));
            Log.Add(new Tuple<LogEventInfo, string>(new LogEventInfo(LogLevel.Error, "logger", "Lorem ipsum"),
                "Lorem ipsum"));
        }

        public LogViewModel(ReactiveTarget reactiveTarget)
        {
            _reactiveTarget = reactiveTarget;
            DisplayName = Resrces.EpUiResx.LogViewModel_DisplayName;
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            _subsription = new CompositeDisposable();

            // Buffer emits a list every 300 ms, including an empty list when no event passed the
            // filter.
            _subsription.Add(_reactiveTarget
                // Only those in loglevel range
                .Where(l => l.Item1.Level >= MinLogLevel)
                // Buffer logs
                .Buffer(TimeSpan.FromMilliseconds(300)).Subscribe((info) =>
                {
                    // Each batch replaces the list rather than appending, so Log holds only the
                    // latest window; a quiet window leaves Log empty.
                    Log = info;
                    var lastInfo = info.LastOrDefault();
                    // An empty batch keeps the previous progress message.
                    if (lastInfo != null)
                    {
                        LogProgressFormattedMessage = lastInfo.Item2;
                    }
                }));
        }

        protected override void OnDeactivate(bool close)
        {
            // Guards against deactivation before any activation or a second deactivation.
            if (_subsription != null)
            {
                _subsription.Dispose();
                _subsription = null;
            }
            base.OnDeactivate(close);
        }
    }
}
