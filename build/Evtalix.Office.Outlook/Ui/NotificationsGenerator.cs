/*
 * Turns each TaskNotifyEventBase message it handles into a notification through NotifyService.
 */
using Evtalix.Framework.Ui;
using Evtalix.Services.Events;
using Caliburn.Micro;

namespace Evtalix.Office.Outlook.Ui
{
    public class NotificationsGenerator : IHandle<TaskNotifyEventBase>
    {
        private readonly NotifyService _notifyService;

        public NotificationsGenerator(NotifyService notifyService)
        {
            _notifyService = notifyService;
        }

        public void Handle(TaskNotifyEventBase message)
        {
            // With TaskId 42 and EventType Updated, the title is "Task #42 Updated" and the
            // message is "Task Updated".
            _notifyService.Notify(new Notification
            {
                Title = $"Task #{message.TaskId} {message.EventType}",
                Message = $"Task {message.EventType}"
            });
        }
    }
}
