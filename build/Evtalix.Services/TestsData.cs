using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evtalix.Model;
using TaskStatus = Evtalix.Model.TaskStatus;

namespace Evtalix.Services
{
    /// <summary>
    /// Reads and changes of one kind of entity on the server.
    /// </summary>
    public class EntityData<T>
    {
        public Func<Task<IList<T>>> All { get; set; }

        public Func<int, Task<T>> Get { get; set; }

        public Func<T, System.Threading.Tasks.Task> Insert { get; set; }

        public Func<T, System.Threading.Tasks.Task> Update { get; set; }

        public Func<T, System.Threading.Tasks.Task> Delete { get; set; }
    }

    /// <summary>
    /// The server's entities as the connection's integration tests reach them (ConnectionBase.Tests).
    /// </summary>
    public class TestsData
    {
        public EntityData<Activity> Activities { get; set; }

        public EntityData<Project> Projects { get; set; }

        public EntityData<CustomFieldMetadata> CustomFields { get; set; }

        /// <summary>
        /// Adds the users to the project with the given id.
        /// </summary>
        public Func<int, User[], System.Threading.Tasks.Task> AddMembers { get; set; }

        /// <summary>
        /// An open test project, after skipping the given number.
        /// </summary>
        public Func<int, Task<Project>> GetAnyTestProject { get; set; }

        public Func<Task<IList<TaskStatus>>> GetAllTaskStatuses { get; set; }
    }
}
