using Evtalix.Framework.Ui.Helpers;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// A screen of the UI framework: it knows its parent screen, sends its notices through its
    /// Notificator and shows its busy state through its BusyWatcher.
    /// </summary>
    public interface IViewModelBase : IScreen
    {
        /// <summary>
        /// The screen that holds this one; Notificator walks up this chain to find a notifications
        /// panel.
        /// </summary>
        IViewModelBase Parent { get; set; }

        Notificator Notificator { get; }

        IBusyWatcher BusyWatcher { get; }

        string Description { get; set; }

        string Glyph { get; set; }
    }
}
