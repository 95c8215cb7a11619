/*
 * Caches lists of users, roles, customers, task types, projects, task statuses, project statuses
 * and priorities that are read through a connection. Reload only swaps in new Lazy holders, so
 * nothing is fetched until a property is first read, and then each list is fetched once per
 * Reload. The Get lookups search these cached lists. The role, customer, task type, task status
 * and priority lookups call Reload and search again when the first search throws
 * InvalidOperationException. GetUser adds a placeholder user to the cached list when an id is
 * absent.
 */
namespace Evtalix.Office.Outlook
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using Model;
    using NLog;
    using ReactiveUI;
    using Services;
    using TaskStatus = Model.TaskStatus;

    /// <summary>
    /// Extends ReactiveObject so that Reload can raise property change notifications for the
    /// collection properties.
    /// </summary>
    public class CacheContainer : ReactiveObject
    {
        protected static readonly Logger _logger = LogManager.GetLogger("CacheContainer");
        private readonly EasyProjectsConnection _connection;
        /// <summary>
        /// Typed as IList rather than IEnumerable because GetUser appends placeholder users to the
        /// loaded list.
        /// </summary>
        private Lazy<IList<User>> _users;
        private Lazy<IEnumerable<Role>> _roles;
        private Lazy<IList<Customer>> _customers;
        private Lazy<IEnumerable<TaskType>> _taskTypes;
        private Lazy<IEnumerable<ProjectNames>> _projects;
        private Lazy<IEnumerable<TaskStatus>> _taskStatuses;
        private Lazy<IEnumerable<ProjectStatus>> _projectStatuses;
        private Lazy<IEnumerable<Priority>> _priorities;

        /// <summary>
        /// Null is rejected here because every lazy factory dereferences the connection later, when
        /// the first property is read. Reload makes no network call, so construction never contacts
        /// the server.
        /// </summary>
        public CacheContainer(EasyProjectsConnection connection)
        {
            if (connection == null) {
                throw new ArgumentNullException("connection");
            }
            _connection = connection;
            Reload();
        }

        public IEnumerable<User> Users
        {
            get
            {
                return _users.Value;
            }
        }

        public IEnumerable<Role> Roles
        {
            get
            {
                return _roles.Value;
            }
        }

        public IEnumerable<Customer> Customers
        {
            get
            {
                return _customers.Value;
            }
        }

        public IEnumerable<TaskType> TaskTypes
        {
            get
            {
                return _taskTypes.Value;
            }
        }

        public IEnumerable<ProjectNames> Projects
        {
            get
            {
                return _projects.Value;
            }
        }

        public IEnumerable<TaskStatus> TaskStatuses
        {
            get
            {
                return _taskStatuses.Value;
            }
        }

        /// <summary>
        /// Matches task type 1 with internal status 0. SingleOrDefault returns null when nothing
        /// matches and throws when two statuses match.
        /// </summary>
        public TaskStatus DefaultTaskStatus
        {
            get
            {
                return TaskStatuses.SingleOrDefault(t => t.TaskTypeId == 1 && t.InternalTaskStatusId == 0);
            }
        }

        /// <summary>
        /// Same rule as DefaultTaskStatus, but for task type 3.
        /// </summary>
        public TaskStatus DefaultRequestStatus
        {
            get
            {
                return TaskStatuses.SingleOrDefault(t => t.TaskTypeId == 3 && t.InternalTaskStatusId == 0);
            }
        }

        /// <summary>
        /// Same rule as DefaultTaskStatus, but for task type 2.
        /// </summary>
        public TaskStatus DefaultIssueStatus
        {
            get
            {
                return TaskStatuses.SingleOrDefault(t => t.TaskTypeId == 2 && t.InternalTaskStatusId == 0);
            }
        }

        public IEnumerable<ProjectStatus> ProjectStatuses
        {
            get
            {
                return _projectStatuses.Value;
            }
        }

        public IEnumerable<Priority> Priorities
        {
            get
            {
                return _priorities.Value;
            }
        }

        /// <summary>
        /// FirstOrDefault tolerates several priorities with internal id 0, unlike the status
        /// defaults, and returns the first one in list order.
        /// </summary>
        public Priority DefaultPriority
        {
            get
            {
                return Priorities.FirstOrDefault(p => p.InternalPriorityId == 0);
            }
        }

        /// <summary>
        /// Never returns null. For example, GetUser(42) with no user 42 loaded returns a user named
        /// "N/A" whose RoleId and CustomerId are -1.
        /// </summary>
        public User GetUser(int id)
        {
            User result = Users.SingleOrDefault(u => u.UserId == id);
            if (result == null) {
                result = new User {
                    UserId = id,
                    Name = "N/A",
                    IsAvatarEmpty = true,
                    RoleId = -1,
                    CustomerId = -1
                };
                // Adding to the loaded list means later reads of Users return the same
                // placeholder, so a repeat call finds it and does not create another. The next
                // Reload discards it.
                _users.Value.Add(result);
            }
            return result;
        }

        /// <summary>
        /// An absent id returns null without reloading. Reload runs only when SingleOrDefault
        /// throws InvalidOperationException, which it does when several roles share the id.
        /// </summary>
        public Role GetRole(int id)
        {
            try
            {
                return Roles.SingleOrDefault(o => o.RoleId == id);
            }
            catch (InvalidOperationException)
            {
                _logger.Debug("Role not found. Reloading session. ID:{0}", new object[] {
                    id});
            }
            // Reload replaces the Lazy, so the next Roles read fetches fresh data. Single then
            // throws if the id is missing or still duplicated, so this retry happens at most once.
            Reload();
            return Roles.Single(o => o.RoleId == id);
        }

        /// <summary>
        /// Follows the same search, reload and retry pattern as GetRole, keyed on CustomerId.
        /// </summary>
        public Customer GetCustomer(int id)
        {
            try
            {
                return Customers.SingleOrDefault(o => o.CustomerId == id);
            }
            catch (InvalidOperationException)
            {
                _logger.Debug("Customer not found. Reloading session. ID:{0}", new object[] {
                    id});
            }
            Reload();
            return Customers.Single(o => o.CustomerId == id);
        }

        /// <summary>
        /// Follows the same pattern as GetRole, keyed on TaskTypeId.
        /// </summary>
        public TaskType GetTaskType(int id)
        {
            try
            {
                return TaskTypes.SingleOrDefault(o => o.TaskTypeId == id);
            }
            catch (InvalidOperationException)
            {
                _logger.Debug("Task Type not found. Reloading session. ID:{0}", new object[] {
                    id});
            }
            Reload();
            return TaskTypes.Single(o => o.TaskTypeId == id);
        }

        /// <summary>
        /// Follows the same pattern as GetRole, keyed on TaskStatusId.
        /// </summary>
        public TaskStatus GetTaskStatus(int id)
        {
            try
            {
                return TaskStatuses.SingleOrDefault(o => o.TaskStatusId == id);
            }
            catch (InvalidOperationException)
            {
                _logger.Debug("Task status not found. Reloading session. ID:{0}", new object[] {
                    id});
            }
            Reload();
            return TaskStatuses.Single(o => o.TaskStatusId == id);
        }

        /// <summary>
        /// Follows the same pattern as GetRole, keyed on PriorityId.
        /// </summary>
        public Priority GetPriority(int id)
        {
            try
            {
                return Priorities.SingleOrDefault(o => o.PriorityId == id);
            }
            catch (InvalidOperationException)
            {
                _logger.Debug("Task status not found. Reloading session. ID:{0}", new object[] {
                    id});
            }
            Reload();
            return Priorities.Single(o => o.PriorityId == id);
        }

        /// <summary>
        /// Readers that already hold an old list keep it. Only reads made after this call see data
        /// fetched by the new factories.
        /// </summary>
        public void Reload()
        {
            _logger.Debug("Reloading...");
            // Each factory calls Connect before its query, so whichever list is read first
            // establishes the connection. Lazy built from a delegate uses ExecutionAndPublication
            // mode, which runs each factory once and caches any exception it throws.
            _users = new Lazy<IList<User>>(delegate {
                _connection.Connect();
                // ToList gathers the observable into one list, and Wait blocks the reading thread
                // until the sequence completes.
                return _connection.Users.All().ToList().Wait();
            });
            _roles = new Lazy<IEnumerable<Role>>(delegate {
                _connection.Connect();
                return _connection.Users.GetRoles().ToList().Wait();
            });
            _customers = new Lazy<IList<Customer>>(delegate {
                _connection.Connect();
                return _connection.Users.GetCustomers().ToList().Wait();
            });
            _taskTypes = new Lazy<IEnumerable<TaskType>>(delegate {
                _connection.Connect();
                return _connection.Account.GetTaskTypes().ToList().Wait();
            });
            _priorities = new Lazy<IEnumerable<Priority>>(delegate {
                _connection.Connect();
                return _connection.Account.GetTaskPriorities().ToList().Wait();
            });
            _taskStatuses = new Lazy<IEnumerable<TaskStatus>>(delegate {
                _connection.Connect();
                return _connection.Account.GetTaskStatuses().ToList().Wait();
            });
            _projects = new Lazy<IEnumerable<ProjectNames>>(delegate {
                _connection.Connect();
                return _connection.Projects.GetMyProjects().ToList().Wait();
            });
            _projectStatuses = new Lazy<IEnumerable<ProjectStatus>>(delegate {
                _connection.Connect();
                return _connection.Account.GetProjectStatuses().ToList().Wait();
            });
            // These notifications tell bound views to read the properties again. That read
            // triggers the new lazy fetches.
            this.RaisePropertyChanged<CacheContainer, IEnumerable<User>>(x => x.Users);
            this.RaisePropertyChanged<CacheContainer, IEnumerable<Role>>(x => x.Roles);
            this.RaisePropertyChanged<CacheContainer, IEnumerable<Customer>>(x => x.Customers);
            this.RaisePropertyChanged<CacheContainer, IEnumerable<TaskType>>(x => x.TaskTypes);
            this.RaisePropertyChanged<CacheContainer, IEnumerable<Priority>>(x => x.Priorities);
            this.RaisePropertyChanged<CacheContainer, IEnumerable<TaskStatus>>(x => x.TaskStatuses);
            this.RaisePropertyChanged<CacheContainer, IEnumerable<ProjectNames>>(x => x.Projects);
            _logger.Debug("Reloaded.");
        }
    }
}
