/*
 * Reference-counted busy flag for data binding. AddWatch raises the count and RemoveWatch lowers
 * it, and a ticket pairs the two through its constructor and Dispose.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui.Helpers
{
    [DebuggerNonUserCode]
    public class BusyWatcher : NotifyObjectBase, IBusyWatcher
    {
        private int _counter;

        public bool IsBusy => _counter > 0;

        public void AddWatch()
        {
            // Interlocked keeps the count correct across threads. A change is notified only on the
            // 0→1 and 1→0 transitions, so two nested tickets produce one notification in each
            // direction.
            if (Interlocked.Increment(ref _counter) == 1)
                NotifyOfPropertyChange(() => IsBusy);
        }

        public void RemoveWatch()
        {
            if (Interlocked.Decrement(ref _counter) == 0)
                NotifyOfPropertyChange(() => IsBusy);
        }

        public BusyWatcherTicket GetTicket()
        {
            return new BusyWatcherTicket(this);
        }

        [DebuggerNonUserCode]
        public class BusyWatcherTicket : IDisposable
        {
            private readonly IBusyWatcher _parent;

            public BusyWatcherTicket(IBusyWatcher parent)
            {
                _parent = parent;
                _parent.AddWatch();
            }

            /// <summary>
            /// Each Dispose call decrements once, so each ticket must be disposed exactly once.
            /// </summary>
            public void Dispose()
            {
                _parent.RemoveWatch();
            }
        }
    }
}
