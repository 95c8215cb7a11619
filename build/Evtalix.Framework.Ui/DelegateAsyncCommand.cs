using System;
using System.Threading.Tasks;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Command that runs a task on the thread pool: the busy watcher stays busy until the task
    /// ends, and a failure goes to ExceptionThrown.
    /// </summary>
    public class DelegateAsyncCommand : DelegateCommand
    {
        public DelegateAsyncCommand(Func<Task> func)
        {
            RegisterAsyncTask(func);
        }

        public DelegateAsyncCommand(Func<Task> func, Func<bool> canExecute) : base(canExecute)
        {
            RegisterAsyncTask(func);
        }

        public DelegateAsyncCommand(Func<Task> func, Func<bool> canExecute, bool isAutomaticRequeryDisabled) : base(canExecute)
        {
            IsAutomaticRequeryDisabled = isAutomaticRequeryDisabled;
            RegisterAsyncTask(func);
        }
    }
}
