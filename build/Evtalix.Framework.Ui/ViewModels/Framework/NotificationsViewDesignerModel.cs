/*
 * Subclasses NotificationsViewModel so that Events starts filled with three fixed sample
 * notifications, one each at Warn, Error and Info level.
 */
namespace Evtalix.Framework.Ui.ViewModels.Framework
{
    using System;
    using System.Collections.ObjectModel;
    using Helpers;

    public class NotificationsViewDesignerModel : NotificationsViewModel
    {
        public NotificationsViewDesignerModel()
        {
            // Replaces Events with a new bindable collection; each entry reads the clock
            // separately at construction, so their dates differ only slightly.
            Events = new Caliburn.Micro.BindableCollection<NotificationData>
            {
                new NotificationData() { NotifyDate = DateTime.Now, Level = NLog.LogLevel.Warn, Message = "Warning: blablabla" },
                new NotificationData() { NotifyDate = DateTime.Now, Level = NLog.LogLevel.Error, Message = "Error: blablabla" },
                new NotificationData() { NotifyDate = DateTime.Now, Level = NLog.LogLevel.Info, Message = "Info: blablabla" }
            };
        }
    }
}
