namespace Evtalix.Services.Events
{
    /// <summary>
    /// A task changed: the task sync fetches it again, open task windows and grids refresh.
    /// </summary>
    public class TaskNotifyEventBase
    {
        public TaskNotifyEventBase(int taskId, EntityEventType eventType)
        {
            TaskId = taskId;
            EventType = eventType;
        }

        public int TaskId { get; }

        public EntityEventType EventType { get; }

        /// <summary>
        /// The synced Outlook item is marked unread.
        /// </summary>
        public bool SetAsUnread { get; set; }
    }
}
