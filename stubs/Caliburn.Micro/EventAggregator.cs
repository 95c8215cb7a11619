// Stand-in for Caliburn.Micro 2.x: the event aggregator, its handler interfaces and publish extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>Marks a subscriber; the generic forms say which messages it takes.</summary>
    public interface IHandle { }

    public interface IHandle<TMessage> : IHandle
    {
        void Handle(TMessage message);
    }

    public interface IHandleWithTask<TMessage> : IHandle
    {
        Task Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);
        void Publish(object message, Action<System.Action> marshal);
    }

    /// <summary>
    /// Holds subscribers by weak reference and hands each published message to every handler
    /// whose message type the message is assignable to.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly List<Handler> _handlers = new List<Handler>();

        public virtual void Subscribe(object subscriber)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            lock (_handlers)
            {
                if (_handlers.Any(h => h.Matches(subscriber))) return;
                _handlers.Add(new Handler(subscriber));
            }
        }

        public virtual void Publish(object message, Action<System.Action> marshal)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            if (marshal == null) throw new ArgumentNullException(nameof(marshal));

            Handler[] toNotify;
            lock (_handlers)
            {
                toNotify = _handlers.ToArray();
            }

            marshal(() =>
            {
                var messageType = message.GetType();
                var tasks = new List<Task>();
                var dead = toNotify.Where(h => !h.Handle(messageType, message, tasks)).ToList();
                if (dead.Count > 0)
                {
                    lock (_handlers)
                    {
                        dead.ForEach(d => _handlers.Remove(d));
                    }
                }

                // IHandleWithTask handlers are awaited where the delivery thread may block: off a
                // UI thread (no synchronization context), so their errors reach the publisher's
                // marshal like those of IHandle handlers. On a UI thread blocking could deadlock.
                if (tasks.Count > 0 && SynchronizationContext.Current == null)
                    Task.WhenAll(tasks).GetAwaiter().GetResult();
            });
        }

        private class Handler
        {
            private readonly WeakReference _reference;
            private readonly Dictionary<Type, MethodInfo> _methods = new Dictionary<Type, MethodInfo>();

            public Handler(object subscriber)
            {
                _reference = new WeakReference(subscriber);
                foreach (var @interface in subscriber.GetType().GetInterfaces().Where(i => i.IsGenericType))
                {
                    var definition = @interface.GetGenericTypeDefinition();
                    if (definition != typeof(IHandle<>) && definition != typeof(IHandleWithTask<>)) continue;
                    var type = @interface.GetGenericArguments()[0];
                    if (!_methods.ContainsKey(type))
                        _methods[type] = @interface.GetMethod("Handle");
                }
            }

            public bool Matches(object instance) => _reference.Target == instance;

            /// <summary>Returns false once the subscriber is collected; adds the tasks of IHandleWithTask handlers.</summary>
            public bool Handle(Type messageType, object message, List<Task> tasks)
            {
                var target = _reference.Target;
                if (target == null) return false;

                foreach (var pair in _methods.Where(p => p.Key.IsAssignableFrom(messageType)).ToList())
                {
                    try
                    {
                        if (pair.Value.Invoke(target, new[] { message }) is Task task)
                            tasks.Add(task);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw e.InnerException;
                    }
                }
                return true;
            }
        }
    }

    public static class EventAggregatorExtensions
    {
        public static void PublishOnCurrentThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, action => action());
        }

        public static void PublishOnBackgroundThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, action => Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default));
        }

        /// <summary>Delivers on the UI thread and returns when the handlers have run.</summary>
        public static void PublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, action => PlatformProvider.Current.OnUIThread(action));
        }

        /// <summary>Queues the delivery on the UI thread and returns at once.</summary>
        public static void BeginPublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, action => PlatformProvider.Current.BeginOnUIThread(action));
        }
    }
}
