using System;
using Evtalix.Framework.Ui.Helpers;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// What a screen sets up on each command it exposes: the busy watcher the command reports to,
    /// the errors it raises and a handler that runs before the others.
    /// </summary>
    public interface IDelegateCommandBase
    {
        IBusyWatcher BusyWatcher { get; set; }

        event EventHandler<Exception> ExceptionThrown;

        void SubscribeBefore(Action func);
    }
}
