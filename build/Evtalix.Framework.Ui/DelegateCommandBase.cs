using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evtalix.Framework.Ui.Helpers;
using NLog;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Synchronous handlers run through the dispatcher helper and asynchronous ones on the thread
    /// pool, each under a BusyWatcher ticket. Failures go to ExceptionThrown and not to the caller.
    /// </summary>
    public abstract class DelegateCommandBase<T> : ICommand, IDelegateCommandBase
    {
        public IBusyWatcher BusyWatcher { get; set; } = new BusyWatcher();
        /// <summary>
        /// Starts with an empty handler so the event is never null.
        /// </summary>
        public event EventHandler<Exception> ExceptionThrown = (a, b) => { };

        protected readonly List<Action<T>> _executeMethods = new List<Action<T>>();

        protected readonly List<Func<T, Task>> _executeAsyncMethods = new List<Func<T, Task>>();
        readonly Func<T, bool> _canExecuteMethod;
        private bool _isAutomaticRequeryDisabled;
        List<WeakReference> _canExecuteChangedHandlers;
        private static readonly Logger _logger = LogManager.GetLogger($"DelegateCommandBase<{typeof(T).Name}>");

        /// <summary> <see cref="DelegateCommandBase{T}"/>
        /// DelegateCommandBase
        /// </summary>
        protected DelegateCommandBase() : this(null, false)
        {
        }

        /// <summary> <see cref="DelegateCommandBase{T}"/>
        /// DelegateCommandBase with predicate
        /// </summary>
        /// <param name="canExecuteMethod"></param>
        protected DelegateCommandBase(Func<T, bool> canExecuteMethod) : this(canExecuteMethod, false)
        {
        }

        /// <summary> <see cref="DelegateCommandBase{T}"/>
        /// DelegateCommandBase with predicate
        /// </summary>
        /// <param name="canExecuteMethod"></param>
        /// <param name="isAutomaticRequeryDisabled"></param>
        protected DelegateCommandBase(Func<T, bool> canExecuteMethod, bool isAutomaticRequeryDisabled)
        {
            _canExecuteMethod = canExecuteMethod;
            _isAutomaticRequeryDisabled = isAutomaticRequeryDisabled;
        }

        public bool CanExecute(object parameter = null)
        {
            if (_canExecuteMethod != null)
                try
                {
                    // A parameter that cannot be cast to T, including null for a value-type T,
                    // throws here. The error is logged and the command then reports itself as
                    // executable.
                    return _canExecuteMethod((T) parameter);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "CanExecute failed: ");
                }

            return true;
        }

        protected void OnExceptionThrown(Exception exception)
        {
            ExceptionThrown?.Invoke(this, exception);
        }

        /// <summary>
        /// check <see cref="BusyWatcher"/> before call
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter = null)
        {
            try
            {
                if (_executeMethods.Count > 0)

                    using (BusyWatcher.GetTicket())
                    {
                        _logger.DoAndHandleAsCriticalExceptionInBackgroundDispatcher(() =>
                        {
                            // Copying with ToList keeps a handler that subscribes during execution
                            // from changing the list being enumerated.
                            _executeMethods.ToList().ForEach(action => action.Invoke((T) parameter));
                        });
                    }

                if (_executeAsyncMethods.Count > 0)
                {
                    _executeAsyncMethods.ToList().ForEach(action =>
                    {
                        // Each async handler holds its own ticket until its continuation runs,
                        // whether the task completed, faulted or was cancelled, so busy state
                        // clears only after the last one ends.
                        var busyWatcher = BusyWatcher.GetTicket();
                        // Task.Run unwraps the Func<Task>, so the continuation waits for the
                        // handler's own task. The continuation runs on a pool thread, so
                        // ExceptionThrown may be raised off the UI thread.
                        Task.Run(() => action((T) parameter)).ContinueWith(t =>
                        {
                            busyWatcher.Dispose();
                            if (t.IsFaulted)
                                OnExceptionThrown(t.Exception);
                        });
                    });
                }
            }
            catch (Exception e)
            {
                OnExceptionThrown(e);
            }
        }

        /// <summary>
        /// If you don't want this command to automatically call it's "CanExecute" when the CommandManager raises the RequerySuggested event,
        /// you can set "IsAutomaticRequeryDisabled" to True and this command will stop listening to that event.
        /// This is useful for commands in a "Wizard" for instance.
        /// </summary>
        public bool IsAutomaticRequeryDisabled
        {
            get => _isAutomaticRequeryDisabled;
            set
            {
                if (_isAutomaticRequeryDisabled != value)
                {
                    // The weakly held handlers are moved onto or off
                    // CommandManager.RequerySuggested to match the new flag.
                    if (value)
                        CommandManagerHelper.RemoveHandlersFromRequerySuggested(_canExecuteChangedHandlers);
                    else
                        CommandManagerHelper.AddHandlersToRequerySuggested(_canExecuteChangedHandlers);
                    _isAutomaticRequeryDisabled = value;
                }
            }
        }

        /// <summary>
        /// Raises CanExecuteChanged
        /// Use this method when something changes that would cause the command to switch its Active state.
        /// Can be called from any Thread. The event rises in the [Application UI Thread].
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            _logger.DoInBackgroundApplicationDispatcher(OnCanExecuteChanged, "RaiseCanExecuteChanged");
        }

        /// <summary>
        /// All listeners are invoked in [Application UI Thread].
        /// Is not intended to be called outside of <see cref="RaiseCanExecuteChanged"/>. 
        /// Only raised via underlying Dispatcher. In order to be raised from needed Thread.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            CommandManagerHelper.CallWeakReferenceHandlers(_canExecuteChangedHandlers);
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                // With automatic requery on, WPF also re-evaluates the command on
                // RequerySuggested. The handler is stored weakly in either case so that
                // RaiseCanExecuteChanged reaches it.
                if (!_isAutomaticRequeryDisabled)
                    CommandManager.RequerySuggested += value;
                CommandManagerHelper.AddWeakReferenceHandler(ref _canExecuteChangedHandlers, value, 2);
            }
            remove
            {
                if (!_isAutomaticRequeryDisabled)
                    CommandManager.RequerySuggested -= value;
                CommandManagerHelper.RemoveWeakReferenceHandler(_canExecuteChangedHandlers, value);
            }
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        /// <summary>
        /// Wraps a parameterless task so it fits the list; the command parameter is ignored.
        /// </summary>
        public void RegisterAsyncTask(Func<Task> func)
            => _executeAsyncMethods.Add(o => func());


        /// <summary>
        /// Зарегистрировать метод вида Task MethodName(T object)
        /// </summary>
        /// <param name="func"></param>
        public void RegisterAsyncTask(Func<T, Task> func)
            => _executeAsyncMethods.Add(o => func(o));
        /// <summary>
        /// Зарегистрировать метод вида MethodName(T object)
        /// </summary>
        /// <param name="func"></param>
        public void RegisterAsyncAction(Action<T> func)
            => _executeAsyncMethods.Add(o => Task.Run(() => func(o)));

            public void Subscribe(Action<T> func) => _executeMethods.Add(o => func(o));
        public void Subscribe(Action func) => _executeMethods.Add(o => func());

        /// <summary>
        /// Зарегистрировать метод вида MethodName(), выполняемый первым
        /// </summary>
        /// <param name="func"></param>
        public void SubscribeBefore(Action func)
        {
            // The new handler goes first, so it runs before every earlier subscription. On an
            // empty list it is simply added.
            if(_executeMethods.Count>=1)
                _executeMethods.Insert(0, o => func());
            else
                _executeMethods.Add(o => func());
        }
    }
}
