using System;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Command whose handler takes the command parameter as T.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase<T>
    {
        public DelegateCommand(Action<T> func)
        {
            _executeMethods.Add(func);
        }

        public DelegateCommand(Action<T> func, Func<T, bool> canExecute) : base(canExecute)
        {
            _executeMethods.Add(func);
        }
    }
}
