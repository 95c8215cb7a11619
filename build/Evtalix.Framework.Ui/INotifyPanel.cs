using Evtalix.Framework.Ui.ViewModels.Framework;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// A screen that shows notices: Notificator hands messages and exceptions to the first panel
    /// up the parent chain.
    /// </summary>
    public interface INotifyPanel
    {
        NotificationsViewModel NotificationsViewModel { get; set; }
    }
}
