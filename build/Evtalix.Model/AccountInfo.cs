using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
    /// <summary>
    /// The default task status of a task type; the workflow narrows it where the service has
    /// workflows (Redmine).
    /// </summary>
    public delegate Task<TaskStatus> TaskStatusOfType(string taskTypeId, int? workflowId = null);

    /// <summary>
    /// The signed-in account on the service, as the connection reads it: the server's account
    /// data, the current user and lookups the screens call. Name and Email come from the base.
    /// </summary>
    public class AccountInfo : Evtalix.Framework.AccountInfo
    {
        public string ApplicationRoot { get; set; }

        public Supportable<string> BuildVersion { get; set; }

        public string Company { get; set; }

        public bool IsEnterpriseLicense { get; set; }

        public int MaxUsersCount { get; set; }

        public User CurrentUser { get; set; }

        public Func<Task<IList<User>>> GetUsers { get; set; }

        public Func<Task<IList<Customer>>> GetCustomers { get; set; }

        public TaskStatusOfType DefaultTaskStatus { get; set; }

        public TaskStatusOfType DefaultClosedTaskStatus { get; set; }

        /// <summary>
        /// Null where the service has no time entry activities.
        /// </summary>
        public Func<Task<IList<TimeActivity>>> AvailableTimeActivities { get; set; }
    }
}
