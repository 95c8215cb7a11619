/*
 * Gathers the data describing one project into one bindable object: the Project itself, the lookup
 * lists its fields can take values from, two capability flags, child data for attachments, tasks,
 * messages and members, and delegates that save or create the project. Each setter ignores a value
 * equal to the current one and otherwise raises NotifyOfPropertyChange with the property's name,
 * so bound views refresh. The nested ProjectMembersData uses the same pattern for member
 * operations. Nothing in this class invokes the delegates; other code supplies them and calls
 * them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evtalix.Framework;

namespace Evtalix.Model
{
    public class ProjectDetails : NotifyObjectBase
    {
        /// <summary>
        /// These fields are written only by their property setters, so each change made through a
        /// property raises a notification; writing a field directly would not.
        /// </summary>
        Project _project;
        IList<Portfolio> _availablePortfolios;
        IList<Priority> _availablePriorities;
        IList<Teams> _availableTeams;
        IList<ProjectStatus> _availableStatuses;
        IList<TaskType> _availableTaskTypes;
        IList<ProjectModule> _availableModules;
        IList<Customer> _availableCustomers;
        IList<ProjectNames> _availableParents;
        bool _portfoliosIsSupported;
        bool _canCreateNewProjects;
        Func<string, string> _generateIdentifierByName;
        SubEntityData<Attachment, Project> _attachments;
        SubEntityData<Activity, Project> _tasks;
        IList<CustomField> _customFields;
        MessagesData _messages;
        ProjectMembersData _members;
        Func<System.Threading.Tasks.Task> _updateProject;
        Func<System.Threading.Tasks.Task> _createThisProject;

        public Project Project
        {
            get => _project;
            set
            {
                // Project is compared with Equals, so if Project overrides Equals, assigning a
                // distinct but equal instance is ignored and the old reference stays.
                if (Equals(_project, value)) return;
                _project = value;
                NotifyOfPropertyChange(nameof(Project));
            }
        }

        public IList<Portfolio> AvailablePortfolios
        {
            get => _availablePortfolios;
            set
            {
                // For lists, Equals is reference equality unless the list type overrides it. A new
                // list with identical items therefore still notifies, while adding or removing
                // items in the current list raises nothing here.
                if (Equals(AvailablePortfolios, value)) return;
                _availablePortfolios = value;
                NotifyOfPropertyChange(nameof(AvailablePortfolios));
            }
        }

        public IList<Priority> AvailablePriorities
        {
            get => _availablePriorities;
            set
            {
                if (Equals(AvailablePriorities, value)) return;
                _availablePriorities = value;
                NotifyOfPropertyChange(nameof(AvailablePriorities));
            }
        }

        public IList<Teams> AvailableTeams
        {
            get => _availableTeams;
            set
            {
                if (Equals(AvailableTeams, value)) return;
                _availableTeams = value;
                NotifyOfPropertyChange(nameof(AvailableTeams));
            }
        }

        public IList<ProjectStatus> AvailableStatuses
        {
            get => _availableStatuses;
            set
            {
                if (Equals(AvailableStatuses, value)) return;
                _availableStatuses = value;
                NotifyOfPropertyChange(nameof(AvailableStatuses));
            }
        }

        public IList<TaskType> AvailableTaskTypes
        {
            get => _availableTaskTypes;
            set
            {
                if (Equals(AvailableTaskTypes, value)) return;
                _availableTaskTypes = value;
                NotifyOfPropertyChange(nameof(AvailableTaskTypes));
            }
        }

        public IList<ProjectModule> AvailableModules
        {
            get => _availableModules;
            set
            {
                if (Equals(AvailableModules, value)) return;
                _availableModules = value;
                NotifyOfPropertyChange(nameof(AvailableModules));
            }
        }

        public IList<Customer> AvailableCustomers
        {
            get => _availableCustomers;
            set
            {
                if (Equals(AvailableCustomers, value)) return;
                _availableCustomers = value;
                NotifyOfPropertyChange(nameof(AvailableCustomers));
            }
        }

        /// <summary>
        /// Parents are given as ProjectNames rather than full Project objects, the same type
        /// UiData.ReOpenClosedProject receives.
        /// </summary>
        public IList<ProjectNames> AvailableParents
        {
            get => _availableParents;
            set
            {
                if (Equals(AvailableParents, value)) return;
                _availableParents = value;
                NotifyOfPropertyChange(nameof(AvailableParents));
            }
        }

        public bool PortfoliosIsSupported
        {
            get => _portfoliosIsSupported;
            set
            {
                // Flags compare with ==, so setting true twice in a row notifies only once.
                if (_portfoliosIsSupported == value) return;
                _portfoliosIsSupported = value;
                NotifyOfPropertyChange(nameof(PortfoliosIsSupported));
            }
        }

        public bool CanCreateNewProjects
        {
            get => _canCreateNewProjects;
            set
            {
                if (_canCreateNewProjects == value) return;
                _canCreateNewProjects = value;
                NotifyOfPropertyChange(nameof(CanCreateNewProjects));
            }
        }

        /// <summary>
        /// Maps a name string to an identifier string. The mapping rule lives entirely in the
        /// assigned delegate, and calling it before assignment throws NullReferenceException.
        /// </summary>
        public Func<string, string> GenerateIdentifierByName
        {
            get => _generateIdentifierByName;
            set
            {
                if (Equals(GenerateIdentifierByName, value)) return;
                _generateIdentifierByName = value;
                NotifyOfPropertyChange(nameof(GenerateIdentifierByName));
            }
        }

        public SubEntityData<Attachment, Project> Attachments
        {
            get => _attachments;
            set
            {
                if (Equals(Attachments, value)) return;
                _attachments = value;
                NotifyOfPropertyChange(nameof(Attachments));
            }
        }

        /// <summary>
        /// Tasks holds Activity items owned by a Project, in the same SubEntityData shape that
        /// Attachments uses.
        /// </summary>
        public SubEntityData<Activity, Project> Tasks
        {
            get => _tasks;
            set
            {
                if (Equals(Tasks, value)) return;
                _tasks = value;
                NotifyOfPropertyChange(nameof(Tasks));
            }
        }

        public IList<CustomField> CustomFields
        {
            get => _customFields;
            set
            {
                if (Equals(CustomFields, value)) return;
                _customFields = value;
                NotifyOfPropertyChange(nameof(CustomFields));
            }
        }

        /// <summary>
        /// Messages and Members are NotifyObjectBase objects themselves. Replacing the whole object
        /// raises Messages or Members here, while reassigning their delegates raises events only on
        /// the nested object.
        /// </summary>
        public MessagesData Messages
        {
            get => _messages;
            set
            {
                if (Equals(_messages, value)) return;
                _messages = value;
                NotifyOfPropertyChange(nameof(Messages));
            }
        }

        public ProjectMembersData Members
        {
            get => _members;
            set
            {
                if (Equals(_members, value)) return;
                _members = value;
                NotifyOfPropertyChange(nameof(Members));
            }
        }

        /// <summary>
        /// UpdateProject and CreateThisProject take no arguments, so they receive neither Project
        /// nor this object. Whatever they save must be reachable from state the delegate captured.
        /// </summary>
        public Func<System.Threading.Tasks.Task> UpdateProject
        {
            get => _updateProject;
            set
            {
                if (Equals(UpdateProject, value)) return;
                _updateProject = value;
                NotifyOfPropertyChange(nameof(UpdateProject));
            }
        }

        public Func<System.Threading.Tasks.Task> CreateThisProject
        {
            get => _createThisProject;
            set
            {
                if (Equals(CreateThisProject, value)) return;
                _createThisProject = value;
                NotifyOfPropertyChange(nameof(CreateThisProject));
            }
        }

        /// <summary>
        /// All yields ProjectMember objects and Available yields User objects. Add therefore takes
        /// an array of Users, which lets several be added in one call, and Remove takes a single
        /// ProjectMember.
        /// </summary>
        public class ProjectMembersData : NotifyObjectBase
        {
            Func<Task<IList<ProjectMember>>> _all;
            Func<Task<IList<User>>> _available;
            Func<User[], System.Threading.Tasks.Task> _add;
            Func<ProjectMember, System.Threading.Tasks.Task> _remove;

            public Func<Task<IList<ProjectMember>>> All
            {
                get => _all;
                set
                {
                    // The guard is the same as in the outer class, but the notification is raised
                    // on this nested object, not on ProjectDetails.
                    if (Equals(All, value)) return;
                    _all = value;
                    NotifyOfPropertyChange(nameof(All));
                }
            }

            public Func<Task<IList<User>>> Available
            {
                get => _available;
                set
                {
                    if (Equals(Available, value)) return;
                    _available = value;
                    NotifyOfPropertyChange(nameof(Available));
                }
            }

            public Func<User[], System.Threading.Tasks.Task> Add
            {
                get => _add;
                set
                {
                    if (Equals(Add, value)) return;
                    _add = value;
                    NotifyOfPropertyChange(nameof(Add));
                }
            }

            public Func<ProjectMember, System.Threading.Tasks.Task> Remove
            {
                get => _remove;
                set
                {
                    if (Equals(Remove, value)) return;
                    _remove = value;
                    NotifyOfPropertyChange(nameof(Remove));
                }
            }
        }
    }
}
