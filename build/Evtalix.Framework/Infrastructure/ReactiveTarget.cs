using System;
using System.Reactive.Subjects;
using NLog;
using NLog.Targets;

namespace Evtalix.Framework.Infrastructure
{
    /// <summary>
    /// An NLog target that pushes each log event, with its rendered text, to its subscribers.
    /// </summary>
    [Target("Reactive")]
    public class ReactiveTarget : TargetWithLayout, IObservable<Tuple<LogEventInfo, string>>
    {
        private readonly Subject<Tuple<LogEventInfo, string>> _events = new Subject<Tuple<LogEventInfo, string>>();

        protected override void Write(LogEventInfo logEvent)
        {
            _events.OnNext(Tuple.Create(logEvent, Layout.Render(logEvent)));
        }

        public IDisposable Subscribe(IObserver<Tuple<LogEventInfo, string>> observer) => _events.Subscribe(observer);
    }
}
