using System;
using System.Threading.Tasks;
using Evtalix.Framework;

namespace Evtalix.Model
{
    /// <summary>
    /// What the Outlook items need when the user edits a task in place (in a task or calendar item,
    /// or from the ribbon): read, create, change and delete an activity, find a project or a
    /// priority, mark an activity done. Each member is a delegate the connection sets and is null
    /// until then.
    /// </summary>
    public class InlineEditData : NotifyObjectBase
    {
        AccountInfo _accountInfo;
        Func<string, Task<Activity>> _getActivity;
        Func<Activity, System.Threading.Tasks.Task> _insertActivity;
        Func<Activity, System.Threading.Tasks.Task> _updateActivity;
        Func<Activity, System.Threading.Tasks.Task> _deleteActivity;
        Func<string, Task<ProjectNames>> _getProjectByName;
        Func<Priorities, Task<Priority>> _getFromPredefined;
        /// <summary>
        /// Takes the activity id and marks the current user's work on it as done.
        /// </summary>
        Func<int, System.Threading.Tasks.Task> _markAsDone;

        public AccountInfo AccountInfo
        {
            get => _accountInfo;
            set
            {
                if (Equals(_accountInfo, value)) return;
                _accountInfo = value;
                NotifyOfPropertyChange(nameof(AccountInfo));
            }
        }

        public Func<string, Task<Activity>> GetActivity
        {
            get => _getActivity;
            set
            {
                if (Equals(GetActivity, value)) return;
                _getActivity = value;
                NotifyOfPropertyChange(nameof(GetActivity));
            }
        }

        public Func<Activity, System.Threading.Tasks.Task> InsertActivity
        {
            get => _insertActivity;
            set
            {
                if (Equals(InsertActivity, value)) return;
                _insertActivity = value;
                NotifyOfPropertyChange(nameof(InsertActivity));
            }
        }

        public Func<Activity, System.Threading.Tasks.Task> UpdateActivity
        {
            get => _updateActivity;
            set
            {
                if (Equals(UpdateActivity, value)) return;
                _updateActivity = value;
                NotifyOfPropertyChange(nameof(UpdateActivity));
            }
        }

        public Func<Activity, System.Threading.Tasks.Task> DeleteActivity
        {
            get => _deleteActivity;
            set
            {
                if (Equals(DeleteActivity, value)) return;
                _deleteActivity = value;
                NotifyOfPropertyChange(nameof(DeleteActivity));
            }
        }

        public Func<string, Task<ProjectNames>> GetProjectByName
        {
            get => _getProjectByName;
            set
            {
                if (Equals(GetProjectByName, value)) return;
                _getProjectByName = value;
                NotifyOfPropertyChange(nameof(GetProjectByName));
            }
        }

        /// <summary>
        /// Maps a predefined priority (from an Outlook importance) to the service's priority.
        /// </summary>
        public Func<Priorities, Task<Priority>> GetFromPredefined
        {
            get => _getFromPredefined;
            set
            {
                if (Equals(GetFromPredefined, value)) return;
                _getFromPredefined = value;
                NotifyOfPropertyChange(nameof(GetFromPredefined));
            }
        }

        public Func<int, System.Threading.Tasks.Task> MarkAsDone
        {
            get => _markAsDone;
            set
            {
                if (Equals(MarkAsDone, value)) return;
                _markAsDone = value;
                NotifyOfPropertyChange(nameof(MarkAsDone));
            }
        }
    }
}
