using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evtalix.Framework;

namespace Evtalix.Model
{
    /// <summary>
    /// What an accounting export reads from the service: the account, the time logs of a date
    /// range, the customers, projects and tasks. Each member is set by the connection and is null
    /// until then.
    /// </summary>
    public class QbData : NotifyObjectBase
    {
        AccountInfo _accountInfo;
        /// <summary>
        /// Takes the first and last date of the range; null leaves that side open.
        /// </summary>
        Func<DateTime?, DateTime?, Task<IList<TimeEntry>>> _getTimeLogs;
        Func<Task<IList<Customer>>> _getCustomers;
        CachedListImpl<Project> _projects;
        CachedListImpl<Activity> _tasks;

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

        public Func<DateTime?, DateTime?, Task<IList<TimeEntry>>> GetTimeLogs
        {
            get => _getTimeLogs;
            set
            {
                if (Equals(GetTimeLogs, value)) return;
                _getTimeLogs = value;
                NotifyOfPropertyChange(nameof(GetTimeLogs));
            }
        }

        public Func<Task<IList<Customer>>> GetCustomers
        {
            get => _getCustomers;
            set
            {
                if (Equals(GetCustomers, value)) return;
                _getCustomers = value;
                NotifyOfPropertyChange(nameof(GetCustomers));
            }
        }

        public CachedListImpl<Project> Projects
        {
            get => _projects;
            set
            {
                if (Equals(_projects, value)) return;
                _projects = value;
                NotifyOfPropertyChange(nameof(Projects));
            }
        }

        public CachedListImpl<Activity> Tasks
        {
            get => _tasks;
            set
            {
                if (Equals(_tasks, value)) return;
                _tasks = value;
                NotifyOfPropertyChange(nameof(Tasks));
            }
        }
    }
}
