/*
 * Notification hub for a view model: errors and completion signals are pushed into three Rx
 * subjects that views or other code subscribe to. AddException turns an exception into an
 * error-level NotificationData on Events. RegisterCommand sends a command's thrown exceptions into
 * AddException and its executions or async completions into CompletedNotification, and Clear emits
 * on ClearNotify. Subjects are hot, so a subscriber sees only the items pushed after it
 * subscribes.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Caliburn.Micro.ReactiveUI;
using ReactiveUI;
using ReactiveUI.Xaml;
using NLog;

namespace Evtalix.Framework.Ui.Helpers
{
    public class Notificator
    {
        private Subject<NotificationData> _events;
        private Subject<Unit> _completedNotification;
        private Subject<Unit> _clearNotify;

        public Notificator()
        {
            Events = new Subject<NotificationData>();
            CompletedNotification = new Subject<Unit>();
            ClearNotify = new Subject<Unit>();
        }

        /// <summary>
        /// Replacing a subject through a setter does not move existing subscriptions: code
        /// subscribed to the old subject receives nothing pushed to the new one.
        /// </summary>
        public Subject<NotificationData> Events
        {
            get
            {
                if (this._events == null)
                {
                    throw new System.InvalidOperationException("[NullGuard] Return value of property 'System.Reactive.Subjects.Subject`1<Evtalix.Framework.Ui.Helpers.NotificationData> Evtalix.Framework.Ui.Helpers.Notificator::Events()' is null.");
                }
                return this._events;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'System.Reactive.Subjects.Subject`1<Evtalix.Framework.Ui.Helpers.NotificationData> Evtalix.Framework.Ui.Helpers.Notificator::Events()' to null.");
                }
                this._events = value;
            }
        }
        public Subject<Unit> CompletedNotification
        {
            get
            {
                if (this._completedNotification == null)
                {
                    throw new System.InvalidOperationException("[NullGuard] Return value of property 'System.Reactive.Subjects.Subject`1<System.Reactive.Unit> Evtalix.Framework.Ui.Helpers.Notificator::CompletedNotification()' is null.");
                }
                return this._completedNotification;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'System.Reactive.Subjects.Subject`1<System.Reactive.Unit> Evtalix.Framework.Ui.Helpers.Notificator::CompletedNotification()' to null.");
                }
                this._completedNotification = value;
            }
        }
        public Subject<Unit> ClearNotify
        {
            get
            {
                if (this._clearNotify == null)
                {
                    throw new System.InvalidOperationException("[NullGuard] Return value of property 'System.Reactive.Subjects.Subject`1<System.Reactive.Unit> Evtalix.Framework.Ui.Helpers.Notificator::ClearNotify()' is null.");
                }
                return this._clearNotify;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'System.Reactive.Subjects.Subject`1<System.Reactive.Unit> Evtalix.Framework.Ui.Helpers.Notificator::ClearNotify()' to null.");
                }
                this._clearNotify = value;
            }
        }

        public void AddException(System.Exception exception)
        {
            if (exception == null)
            {
                throw new System.ArgumentNullException("exception", "[NullGuard] exception is null.");
            }
            // Only one level of inner exception is used: "Load failed" wrapping "Timeout" yields
            // "Load failed: Timeout", and any deeper inner exceptions are dropped. The timestamp
            // is local time.
            Events.OnNext(new NotificationData
                {
                    NotifyDate = System.DateTime.Now,
                    Level = LogLevel.Error,
                    Message = exception.Message + (exception.InnerException != null ? ": " + exception.InnerException.Message : string.Empty)
                });
        }

        public void RegisterCommand(IReactiveCommand command)
        {
            if (command == null)
            {
                throw new System.ArgumentNullException("command", "[NullGuard] command is null.");
            }
            // Exceptions are forwarded on whatever thread the command reports them on, so Events
            // subscribers that touch the UI may need to marshal to it themselves.
            command.ThrownExceptions.Subscribe(AddException);
            // Each value the command produces on execution signals CompletedNotification.
            // ObserveOnDispatcher binds to the dispatcher of the thread that calls
            // RegisterCommand, so call it from the UI thread.
            command.ObserveOnDispatcher().Subscribe(o => CompletedNotification.OnNext(Unit.Default));
        }

        public void RegisterCommand(IReactiveAsyncCommand command)
        {
            if (command == null)
            {
                throw new System.ArgumentNullException("command", "[NullGuard] command is null.");
            }
            command.ThrownExceptions.Subscribe(AddException);
            // For async commands the signal comes from AsyncCompletedNotification and is not
            // marshaled to the dispatcher.
            command.AsyncCompletedNotification.Subscribe(s => CompletedNotification.OnNext(Unit.Default));
        }

        /// <summary>
        /// Emits a bare signal and stores nothing here; ClearNotify subscribers decide what gets
        /// cleared.
        /// </summary>
        public void Clear()
        {
            ClearNotify.OnNext(Unit.Default);
            return;
        }
    }
}
