/*
 * Holds a note's text, post date, its task or project, the task's priority and its author as
 * properties that notify only on a real change. MessageId reads and writes the string Id, giving 0
 * when ToIdNullable yields null. The task, the project and the user each come as an id, a name and
 * a link or object set one by one; no setter updates the others.
 */
using System;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
    /// <summary>
    /// A message (note) posted to a task or a project.
    /// </summary>
    public class Message : EntityBase, IPost
    {
        /// <summary>
        /// The numeric form of Id, as the older services set it.
        /// </summary>
        public int MessageId
        {
            get => Id.ToIdNullable() ?? 0;
            set => Id = value.ToIdString();
        }

        private string _messageText;
        private DateTime _postDate;
        private int? _taskId;
        private string _taskName;
        private string _taskLink;
        private int? _projectId;
        private string _projectName;
        private string _projectLink;
        private string _priorityId;
        private string _priorityName;
        private int _userId;
        private string _userName;
        private User _user;
        private bool _isPrivateNote;

        public string MessageText
        {
            get => _messageText;
            set { if (_messageText == value) return; _messageText = value; NotifyOfPropertyChange(nameof(MessageText)); }
        }

        public DateTime PostDate
        {
            get => _postDate;
            // PostDate is not nullable, so a message whose date was never set holds
            // DateTime.MinValue, and setting that value raises no notification.
            set { if (_postDate == value) return; _postDate = value; NotifyOfPropertyChange(nameof(PostDate)); }
        }

        /// <summary>
        /// Null for a message posted to a project.
        /// </summary>
        public int? TaskId
        {
            get => _taskId;
            // The lifted == on int? treats two nulls as equal, so setting null again on a project
            // message is silent, while moving between null and a task id notifies.
            set { if (_taskId == value) return; _taskId = value; NotifyOfPropertyChange(nameof(TaskId)); }
        }

        public string TaskName
        {
            get => _taskName;
            set { if (_taskName == value) return; _taskName = value; NotifyOfPropertyChange(nameof(TaskName)); }
        }

        public string TaskLink
        {
            get => _taskLink;
            set { if (_taskLink == value) return; _taskLink = value; NotifyOfPropertyChange(nameof(TaskLink)); }
        }

        public int? ProjectId
        {
            get => _projectId;
            set { if (_projectId == value) return; _projectId = value; NotifyOfPropertyChange(nameof(ProjectId)); }
        }

        public string ProjectName
        {
            get => _projectName;
            set { if (_projectName == value) return; _projectName = value; NotifyOfPropertyChange(nameof(ProjectName)); }
        }

        public string ProjectLink
        {
            get => _projectLink;
            set { if (_projectLink == value) return; _projectLink = value; NotifyOfPropertyChange(nameof(ProjectLink)); }
        }

        /// <summary>
        /// Priority of the task the message belongs to, or the default priority.
        /// </summary>
        public string PriorityId
        {
            get => _priorityId;
            // Unlike TaskId and ProjectId, the priority id is kept as a string.
            set { if (_priorityId == value) return; _priorityId = value; NotifyOfPropertyChange(nameof(PriorityId)); }
        }

        public string PriorityName
        {
            get => _priorityName;
            set { if (_priorityName == value) return; _priorityName = value; NotifyOfPropertyChange(nameof(PriorityName)); }
        }

        public int UserId
        {
            get => _userId;
            set { if (_userId == value) return; _userId = value; NotifyOfPropertyChange(nameof(UserId)); }
        }

        public string UserName
        {
            get => _userName;
            set { if (_userName == value) return; _userName = value; NotifyOfPropertyChange(nameof(UserName)); }
        }

        public User User
        {
            get => _user;
            // User is compared with Equals, so assigning an equal User raises no notification;
            // UserId and UserName are not taken from it.
            set { if (Equals(_user, value)) return; _user = value; NotifyOfPropertyChange(nameof(User)); }
        }

        public bool IsPrivateNote
        {
            get => _isPrivateNote;
            // The flag is only stored and notified here; nothing in this class hides the note.
            set { if (_isPrivateNote == value) return; _isPrivateNote = value; NotifyOfPropertyChange(nameof(IsPrivateNote)); }
        }
    }
}
