// Stand-in for ReactiveUI 4.x (ReactiveUI.Xaml): ReactiveCommand and ReactiveAsyncCommand, commands that are observables.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ReactiveUI.Xaml
{
    public interface IReactiveCommand : ICommand, IObservable<object>
    {
        /// <summary>The errors thrown while the command ran.</summary>
        IObservable<Exception> ThrownExceptions { get; }
    }

    public interface IReactiveAsyncCommand : IReactiveCommand
    {
        /// <summary>One value each time an execution has finished.</summary>
        IObservable<Unit> AsyncCompletedNotification { get; }
    }

    /// <summary>
    /// Executing it hands the parameter to its subscribers; it can execute while the last value of
    /// canExecute was true (always, without one).
    /// </summary>
    public class ReactiveCommand : IReactiveCommand
    {
        private readonly Subject<object> _executed = new Subject<object>();
        private readonly Subject<Exception> _exceptions = new Subject<Exception>();
        private bool _canExecute = true;

        public ReactiveCommand(IObservable<bool> canExecute = null)
        {
            canExecute?.Subscribe(x =>
            {
                _canExecute = x;
                RaiseCanExecuteChanged();
            }, _exceptions.OnNext);
        }

        public event EventHandler CanExecuteChanged;

        public IObservable<Exception> ThrownExceptions => _exceptions;

        public virtual bool CanExecute(object parameter) => _canExecute;

        public virtual void Execute(object parameter)
        {
            try
            {
                _executed.OnNext(parameter);
            }
            catch (Exception e)
            {
                _exceptions.OnNext(e);
            }
        }

        public IDisposable Subscribe(IObserver<object> observer) => _executed.Subscribe(observer);

        private protected void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        private protected void RaiseThrownException(Exception e) => _exceptions.OnNext(e);
    }

    /// <summary>
    /// Runs its registered actions on the thread pool, one execution at a time: it cannot execute
    /// again until the running one has finished. The end is reported on the thread that executed it.
    /// </summary>
    public class ReactiveAsyncCommand : ReactiveCommand, IReactiveAsyncCommand
    {
        private readonly Subject<Unit> _completed = new Subject<Unit>();
        private readonly List<Action<object>> _actions = new List<Action<object>>();
        private bool _running;

        public ReactiveAsyncCommand(IObservable<bool> canExecute) : base(canExecute)
        {
        }

        public IObservable<Unit> AsyncCompletedNotification => _completed;

        public override bool CanExecute(object parameter) => !_running && base.CanExecute(parameter);

        public override void Execute(object parameter)
        {
            _running = true;
            RaiseCanExecuteChanged();
            base.Execute(parameter);

            var actions = _actions.ToArray();
            var scheduler = SynchronizationContext.Current == null ? TaskScheduler.Default : TaskScheduler.FromCurrentSynchronizationContext();
            Task.Run(() => Array.ForEach(actions, x => x(parameter))).ContinueWith(task =>
            {
                if (task.Exception != null)
                    RaiseThrownException(task.Exception.InnerException);
                _running = false;
                RaiseCanExecuteChanged();
                _completed.OnNext(Unit.Default);
            }, scheduler);
        }

        /// <summary>Adds an action run with the parameter of each execution.</summary>
        public void RegisterAsyncAction(Action<object> action)
        {
            _actions.Add(action);
        }
    }
}
