/*
 * Extends a task assignee with a change-notifying user image and a factory that turns a plain
 * assignee into such a row.
 */
using Evtalix.Model;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public class TaskAssigneeRow : TaskAssignee
    {
        private byte[] _userImage;
        public byte[] UserImage
        {
            get => _userImage;
            set
            {
                // Byte arrays compare by reference here, so a new array with identical bytes still
                // raises the notification.
                if (Equals(UserImage, value))
                    return;
                _userImage = value;
                NotifyOfPropertyChange(nameof(UserImage));
            }
        }

        /// <summary>
        /// Hides the base MapRow and copies nine fields into a new row. UserImage stays null until
        /// it is set separately.
        /// </summary>
        public static new TaskAssigneeRow MapRow(TaskAssignee taskAssignee)
        {
            return new TaskAssigneeRow
            {
                Id = taskAssignee.Id,
                IsNew = taskAssignee.IsNew,
                WorkIsDone = taskAssignee.WorkIsDone,
                RoleId = taskAssignee.RoleId,
                RoleName = taskAssignee.RoleName,
                UserId = taskAssignee.UserId,
                UserName = taskAssignee.UserName,
                ProjectMemberId = taskAssignee.ProjectMemberId,
                TaskId = taskAssignee.TaskId
            };
        }
    }
}
