/*
 * Declares a busy-state contract that also exposes property change notification through
 * INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace Evtalix.Framework.Ui.Helpers
{
    /// <summary>
    /// Busy watcher.
    /// </summary>
    public interface IBusyWatcher : INotifyPropertyChanged
    {
        bool IsBusy { get; }

        void AddWatch();

        void RemoveWatch();

        /// <summary>
        /// The return type is the ticket type nested in the BusyWatcher class.
        /// </summary>
        BusyWatcher.BusyWatcherTicket GetTicket();
    }
}
