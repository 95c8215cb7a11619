// Stand-in for ReactiveUI 4.x: MessageBus.Current, an application-wide bus of messages by type.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace ReactiveUI
{
    public class MessageBus
    {
        private readonly Dictionary<Type, object> _subjects = new Dictionary<Type, object>();

        public static MessageBus Current { get; } = new MessageBus();

        /// <summary>Hands the message to the listeners of its type.</summary>
        public void SendMessage<T>(T message)
        {
            ISubject<T> subject;
            lock (_subjects)
            {
                if (!_subjects.TryGetValue(typeof(T), out var found))
                    _subjects[typeof(T)] = found = new Subject<T>();
                subject = (ISubject<T>)found;
            }

            subject.OnNext(message);
        }
    }
}
