/*
 * Holds one project's fields as bindable properties. Each setter compares the new value with the
 * stored one and calls NotifyOfPropertyChange with the property's name only when they differ, so
 * assigning an equal value stays silent. ProjectId has no field of its own: it converts to and
 * from the inherited Id, so the two always describe the same project. Related facts are separate
 * fields that no setter keeps in step, such as the parent's id and name or the status id and its
 * completed flag. Whoever fills one must fill the other.
 */
using System;
using System.Collections.Generic;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
    /// <summary>
    /// A project of the service. ProjectNames holds the short record the caches keep; this is the
    /// whole entity the project screens and the services read and write.
    /// </summary>
    public class Project : EntityBase, IHasParent, IHasLastModificationDate
    {
        /// <summary>
        /// The numeric form of Id, as the older services set it.
        /// </summary>
        public int ProjectId
        {
            // Reads through Id. When ToIdNullable gives null, the result is 0 instead of an
            // exception.
            get => Id.ToIdNullable() ?? 0;
            // Writes Id itself, so setting ProjectId = 12 replaces whatever Id held with what
            // ToIdString gives for 12. There is no separate field that could fall out of step.
            set => Id = value.ToIdString();
        }

        /// <summary>
        /// Backing fields of the properties below. Nullable ones stay null until set; the others
        /// start at their defaults: false for bools, 0 for ints, null for strings and lists.
        /// </summary>
        private string _description;
        private string _identifier;
        private int? _portfolioId;
        private int? _customerId;
        private string _projectStatusId;
        private bool _projectStatusTreatAsCompleted;
        private string _workflowId;
        private string _priorityId;
        private string _parentId;
        private string _parentName;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private bool _isEndDateSelected;
        private int _progress;
        private DateTime? _creationDate;
        private int _creatorId;
        private DateTime? _lastModificationDate;
        private bool _isPublic;
        private bool _isInheritMembers;
        private bool _hasTimeTracking;
        private bool _hasTaskTracking;
        private bool _hasFileTracking;
        /// <summary>
        /// The lists start null, not empty, so readers must check before iterating.
        /// </summary>
        private IList<string> _members;
        private IList<string> _attachments;
        private IList<string> _modules;
        private IList<string> _trackers;

        public string Description
        {
            get => _description;
            set { if (_description == value) return; _description = value; NotifyOfPropertyChange(nameof(Description)); }
        }

        public string Identifier
        {
            get => _identifier;
            set { if (_identifier == value) return; _identifier = value; NotifyOfPropertyChange(nameof(Identifier)); }
        }

        /// <summary>
        /// Nullable here although Portfolio.PortfolioId is a plain int, so a project can carry no
        /// portfolio without using 0.
        /// </summary>
        public int? PortfolioId
        {
            get => _portfolioId;
            set { if (_portfolioId == value) return; _portfolioId = value; NotifyOfPropertyChange(nameof(PortfolioId)); }
        }

        public int? CustomerId
        {
            get => _customerId;
            set { if (_customerId == value) return; _customerId = value; NotifyOfPropertyChange(nameof(CustomerId)); }
        }

        public string ProjectStatusId
        {
            get => _projectStatusId;
            set { if (_projectStatusId == value) return; _projectStatusId = value; NotifyOfPropertyChange(nameof(ProjectStatusId)); }
        }

        /// <summary>
        /// Stored beside ProjectStatusId rather than derived from it, so setting a new status id
        /// leaves this flag unchanged.
        /// </summary>
        public bool ProjectStatusTreatAsCompleted
        {
            get => _projectStatusTreatAsCompleted;
            set { if (_projectStatusTreatAsCompleted == value) return; _projectStatusTreatAsCompleted = value; NotifyOfPropertyChange(nameof(ProjectStatusTreatAsCompleted)); }
        }

        public string WorkflowId
        {
            get => _workflowId;
            set { if (_workflowId == value) return; _workflowId = value; NotifyOfPropertyChange(nameof(WorkflowId)); }
        }

        public string PriorityId
        {
            get => _priorityId;
            set { if (_priorityId == value) return; _priorityId = value; NotifyOfPropertyChange(nameof(PriorityId)); }
        }

        /// <summary>
        /// Empty when the project has no parent.
        /// </summary>
        public string ParentId
        {
            // Compared with ==, so null and an empty string differ: replacing null with an empty
            // string counts as a change and notifies.
            get => _parentId;
            set { if (_parentId == value) return; _parentId = value; NotifyOfPropertyChange(nameof(ParentId)); }
        }

        public string ParentName
        {
            get => _parentName;
            set { if (_parentName == value) return; _parentName = value; NotifyOfPropertyChange(nameof(ParentName)); }
        }

        public DateTime? StartDate
        {
            get => _startDate;
            set { if (_startDate == value) return; _startDate = value; NotifyOfPropertyChange(nameof(StartDate)); }
        }

        /// <summary>
        /// Uses lifted equality on DateTime?. Null to null is no change, while null to a date or a
        /// date to null is one. Two dates are equal when their ticks match; DateTime.Kind is
        /// ignored.
        /// </summary>
        public DateTime? EndDate
        {
            get => _endDate;
            set { if (_endDate == value) return; _endDate = value; NotifyOfPropertyChange(nameof(EndDate)); }
        }

        /// <summary>
        /// Kept apart from EndDate: setting EndDate neither sets nor clears this flag.
        /// </summary>
        public bool IsEndDateSelected
        {
            get => _isEndDateSelected;
            set { if (_isEndDateSelected == value) return; _isEndDateSelected = value; NotifyOfPropertyChange(nameof(IsEndDateSelected)); }
        }

        public int Progress
        {
            get => _progress;
            // Example: with Progress at 40, assigning 40 returns at once, while assigning 55
            // stores it and raises one notification for Progress. No range is enforced, so any int
            // is kept.
            set { if (_progress == value) return; _progress = value; NotifyOfPropertyChange(nameof(Progress)); }
        }

        public DateTime? CreationDate
        {
            get => _creationDate;
            set { if (_creationDate == value) return; _creationDate = value; NotifyOfPropertyChange(nameof(CreationDate)); }
        }

        public int CreatorId
        {
            get => _creatorId;
            set { if (_creatorId == value) return; _creatorId = value; NotifyOfPropertyChange(nameof(CreatorId)); }
        }

        public DateTime? LastModificationDate
        {
            get => _lastModificationDate;
            set { if (_lastModificationDate == value) return; _lastModificationDate = value; NotifyOfPropertyChange(nameof(LastModificationDate)); }
        }

        public bool IsPublic
        {
            get => _isPublic;
            set { if (_isPublic == value) return; _isPublic = value; NotifyOfPropertyChange(nameof(IsPublic)); }
        }

        public bool IsInheritMembers
        {
            get => _isInheritMembers;
            set { if (_isInheritMembers == value) return; _isInheritMembers = value; NotifyOfPropertyChange(nameof(IsInheritMembers)); }
        }

        public bool HasTimeTracking
        {
            get => _hasTimeTracking;
            set { if (_hasTimeTracking == value) return; _hasTimeTracking = value; NotifyOfPropertyChange(nameof(HasTimeTracking)); }
        }

        public bool HasTaskTracking
        {
            get => _hasTaskTracking;
            set { if (_hasTaskTracking == value) return; _hasTaskTracking = value; NotifyOfPropertyChange(nameof(HasTaskTracking)); }
        }

        public bool HasFileTracking
        {
            get => _hasFileTracking;
            set { if (_hasFileTracking == value) return; _hasFileTracking = value; NotifyOfPropertyChange(nameof(HasFileTracking)); }
        }

        /// <summary>
        /// Members as the service lists them.
        /// </summary>
        public IList<string> Members
        {
            get => _members;
            // Static Equals is true for the same instance. List<T> and arrays compare by
            // reference, so a new list with the same items still counts as a change. Adding to or
            // removing from the current list goes through no setter and raises nothing, so replace
            // the list to notify.
            set { if (Equals(_members, value)) return; _members = value; NotifyOfPropertyChange(nameof(Members)); }
        }

        /// <summary>
        /// Paths of local files to attach when the project is created.
        /// </summary>
        public IList<string> Attachments
        {
            get => _attachments;
            set { if (Equals(_attachments, value)) return; _attachments = value; NotifyOfPropertyChange(nameof(Attachments)); }
        }

        /// <summary>
        /// Ids of the enabled project modules.
        /// </summary>
        public IList<string> Modules
        {
            get => _modules;
            set { if (Equals(_modules, value)) return; _modules = value; NotifyOfPropertyChange(nameof(Modules)); }
        }

        /// <summary>
        /// Ids of the task types (trackers) the project uses.
        /// </summary>
        public IList<string> Trackers
        {
            get => _trackers;
            set { if (Equals(_trackers, value)) return; _trackers = value; NotifyOfPropertyChange(nameof(Trackers)); }
        }
    }
}
