/*
 * Keeps one task as a bindable model. Each property wraps one private backing field, and its
 * setter compares the incoming value with the field, writes it, then calls NotifyOfPropertyChange
 * from EntityBase with the property's own name, so a handler already sees the new value. Strings,
 * numbers, dates and flags compare with ==, while Assignees, SingleAssignee and CustomFields
 * compare with object.Equals. No property is computed from another and no setter validates or
 * clamps, so related values such as the dates, Duration and the hour totals agree only as far as
 * the caller keeps them so.
 */
using System;
using System.Collections.Generic;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
    /// <summary>
    /// A task (activity) of the service as the sync and the screens see it. Ids of related entities
    /// are string ids like Id, except the creator, category, version, time activity and workflow ids,
    /// which the services send as numbers. Every setter returns early on an equal value, so
    /// PropertyChanged fires only on a real change.
    /// </summary>
    public class Activity : EntityBase, IHasParent, IHasLastModificationDate
    {
        /// <summary>
        /// Nothing initializes these fields, so a new activity starts with null strings, dates and
        /// lists, false flags and zero ints. In particular, Assignees and CustomFields read as
        /// null, not empty, until a list is assigned.
        /// </summary>
        private string _description;
        private string _projectId;
        private string _projectName;
        private bool _projectStatusTreatAsCompleted;
        private string _parentId;
        private string _parentName;
        private string _taskTypeId;
        private string _taskTypeName;
        private string _taskStatusId;
        private string _taskStatusName;
        private bool _taskStatusCompleted;
        private bool _taskStatusDeferred;
        private string _priorityId;
        private string _priorityName;
        /// <summary>
        /// The category, version, time activity and workflow ids are int?, so null marks no value.
        /// _creatorId and _queryId are plain ints, where an unset value reads as 0.
        /// </summary>
        private int? _categoryId;
        private string _categoryName;
        private int _creatorId;
        private string _creatorName;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private bool _isEndDateSelected;
        private DateTime? _actualCompletionDate;
        private DateTime? _fixedDate;
        private DateTime? _creationDate;
        private DateTime? _lastModificationDate;
        private int? _duration;
        /// <summary>
        /// No range is enforced: the setter stores and announces any int, so 150 or -1 is kept as
        /// given.
        /// </summary>
        private int _progress;
        private decimal? _estimatedHours;
        private decimal? _childsEstimatedHours;
        private decimal? _actualHours;
        private decimal? _hoursLeft;
        private bool? _billed;
        private int? _billingType;
        private decimal? _billingAmount;
        private decimal? _budget;
        private bool? _approved;
        private bool _isMilestone;
        private bool _isPrivate;
        private string _taskKey;
        private int? _taskVersionId;
        private string _taskVersionName;
        private int? _timeEntryActivityId;
        private int? _workflowId;
        private string _queryName;
        private int _queryId;
        private HomePageTab _homePageTab;
        private List<string> _assignees;
        private User _singleAssignee;
        private List<CustomField> _customFields;
        private bool _isCurrentUserAssignee;
        private bool _isCurrentUserWatcher;
        private bool _isProjectMember;
        private bool _canEdit;
        private bool _canDelete;
        private bool _canCreateTimeEntries;
        private bool _canViewMembersAndAssignees;

        public string Description
        {
            get => _description;
            // String == is ordinal and treats null and empty as different, so setting "" over null
            // raises PropertyChanged, and so does a change of letter case alone. Assigning
            // identical text again returns before anything is written or raised.
            set { if (_description == value) return; _description = value; NotifyOfPropertyChange(nameof(Description)); }
        }

        public string ProjectId
        {
            get => _projectId;
            set { if (_projectId == value) return; _projectId = value; NotifyOfPropertyChange(nameof(ProjectId)); }
        }

        public string ProjectName
        {
            get => _projectName;
            set { if (_projectName == value) return; _projectName = value; NotifyOfPropertyChange(nameof(ProjectName)); }
        }

        public bool ProjectStatusTreatAsCompleted
        {
            get => _projectStatusTreatAsCompleted;
            set { if (_projectStatusTreatAsCompleted == value) return; _projectStatusTreatAsCompleted = value; NotifyOfPropertyChange(nameof(ProjectStatusTreatAsCompleted)); }
        }

        /// <summary>
        /// Empty when the activity has no parent.
        /// </summary>
        public string ParentId
        {
            get => _parentId;
            // The empty value the summary describes and null are distinct to this comparison, so
            // switching between them raises ParentId once.
            set { if (_parentId == value) return; _parentId = value; NotifyOfPropertyChange(nameof(ParentId)); }
        }

        public string ParentName
        {
            get => _parentName;
            set { if (_parentName == value) return; _parentName = value; NotifyOfPropertyChange(nameof(ParentName)); }
        }

        public string TaskTypeId
        {
            get => _taskTypeId;
            set { if (_taskTypeId == value) return; _taskTypeId = value; NotifyOfPropertyChange(nameof(TaskTypeId)); }
        }

        public string TaskTypeName
        {
            get => _taskTypeName;
            set { if (_taskTypeName == value) return; _taskTypeName = value; NotifyOfPropertyChange(nameof(TaskTypeName)); }
        }

        public string TaskStatusId
        {
            get => _taskStatusId;
            set { if (_taskStatusId == value) return; _taskStatusId = value; NotifyOfPropertyChange(nameof(TaskStatusId)); }
        }

        public string TaskStatusName
        {
            get => _taskStatusName;
            set { if (_taskStatusName == value) return; _taskStatusName = value; NotifyOfPropertyChange(nameof(TaskStatusName)); }
        }

        public bool TaskStatusCompleted
        {
            get => _taskStatusCompleted;
            // TaskStatusCompleted and TaskStatusDeferred are independent flags. Setting one never
            // clears the other, and neither follows TaskStatusId on its own.
            set { if (_taskStatusCompleted == value) return; _taskStatusCompleted = value; NotifyOfPropertyChange(nameof(TaskStatusCompleted)); }
        }

        public bool TaskStatusDeferred
        {
            get => _taskStatusDeferred;
            set { if (_taskStatusDeferred == value) return; _taskStatusDeferred = value; NotifyOfPropertyChange(nameof(TaskStatusDeferred)); }
        }

        public string PriorityId
        {
            get => _priorityId;
            set { if (_priorityId == value) return; _priorityId = value; NotifyOfPropertyChange(nameof(PriorityId)); }
        }

        public string PriorityName
        {
            get => _priorityName;
            set { if (_priorityName == value) return; _priorityName = value; NotifyOfPropertyChange(nameof(PriorityName)); }
        }

        public int? CategoryId
        {
            get => _categoryId;
            // The comparison on int? is lifted: null == null is true and null never equals a
            // number. Clearing a category from 5 to null notifies once, and a second null
            // assignment returns early.
            set { if (_categoryId == value) return; _categoryId = value; NotifyOfPropertyChange(nameof(CategoryId)); }
        }

        public string CategoryName
        {
            get => _categoryName;
            set { if (_categoryName == value) return; _categoryName = value; NotifyOfPropertyChange(nameof(CategoryName)); }
        }

        public int CreatorId
        {
            get => _creatorId;
            set { if (_creatorId == value) return; _creatorId = value; NotifyOfPropertyChange(nameof(CreatorId)); }
        }

        public string CreatorName
        {
            get => _creatorName;
            set { if (_creatorName == value) return; _creatorName = value; NotifyOfPropertyChange(nameof(CreatorName)); }
        }

        public DateTime? StartDate
        {
            get => _startDate;
            // DateTime equality looks only at ticks and ignores Kind. The same clock reading
            // assigned as Utc after Local therefore returns early without a notification, while a
            // difference of even one tick is stored and raised. Null and a date always differ.
            set { if (_startDate == value) return; _startDate = value; NotifyOfPropertyChange(nameof(StartDate)); }
        }

        public DateTime? EndDate
        {
            get => _endDate;
            set { if (_endDate == value) return; _endDate = value; NotifyOfPropertyChange(nameof(EndDate)); }
        }

        /// <summary>
        /// This flag is stored apart from EndDate. Assigning or clearing EndDate leaves it
        /// unchanged.
        /// </summary>
        public bool IsEndDateSelected
        {
            get => _isEndDateSelected;
            set { if (_isEndDateSelected == value) return; _isEndDateSelected = value; NotifyOfPropertyChange(nameof(IsEndDateSelected)); }
        }

        public DateTime? ActualCompletionDate
        {
            get => _actualCompletionDate;
            set { if (_actualCompletionDate == value) return; _actualCompletionDate = value; NotifyOfPropertyChange(nameof(ActualCompletionDate)); }
        }

        public DateTime? FixedDate
        {
            get => _fixedDate;
            set { if (_fixedDate == value) return; _fixedDate = value; NotifyOfPropertyChange(nameof(FixedDate)); }
        }

        public DateTime? CreationDate
        {
            get => _creationDate;
            set { if (_creationDate == value) return; _creationDate = value; NotifyOfPropertyChange(nameof(CreationDate)); }
        }

        public DateTime? LastModificationDate
        {
            get => _lastModificationDate;
            set { if (_lastModificationDate == value) return; _lastModificationDate = value; NotifyOfPropertyChange(nameof(LastModificationDate)); }
        }

        /// <summary>
        /// In days.
        /// </summary>
        public int? Duration
        {
            get => _duration;
            // Duration is kept apart from StartDate and EndDate. Changing a date does not update
            // Duration, and a Duration change does not move either date.
            set { if (_duration == value) return; _duration = value; NotifyOfPropertyChange(nameof(Duration)); }
        }

        public int Progress
        {
            get => _progress;
            set { if (_progress == value) return; _progress = value; NotifyOfPropertyChange(nameof(Progress)); }
        }

        public decimal? EstimatedHours
        {
            get => _estimatedHours;
            // Decimal equality ignores scale, so 2.5m and 2.50m count as equal. The setter returns
            // early and the field keeps 2.5m, which matters wherever the digits after the point
            // are shown.
            set { if (_estimatedHours == value) return; _estimatedHours = value; NotifyOfPropertyChange(nameof(EstimatedHours)); }
        }

        /// <summary>
        /// The estimates of the child activities, summed by the server.
        /// </summary>
        public decimal? ChildsEstimatedHours
        {
            get => _childsEstimatedHours;
            // This value is stored as received and never added into EstimatedHours here; a screen
            // that needs both totals combined has to add them itself.
            set { if (_childsEstimatedHours == value) return; _childsEstimatedHours = value; NotifyOfPropertyChange(nameof(ChildsEstimatedHours)); }
        }

        public decimal? ActualHours
        {
            get => _actualHours;
            set { if (_actualHours == value) return; _actualHours = value; NotifyOfPropertyChange(nameof(ActualHours)); }
        }

        public decimal? HoursLeft
        {
            get => _hoursLeft;
            // HoursLeft is not derived from EstimatedHours and ActualHours. With 8 estimated and 3
            // actual, it stays whatever was last assigned rather than 5.
            set { if (_hoursLeft == value) return; _hoursLeft = value; NotifyOfPropertyChange(nameof(HoursLeft)); }
        }

        /// <summary>
        /// Null when billing does not apply or is unknown.
        /// </summary>
        public bool? Billed
        {
            get => _billed;
            // The three states null, false and true all compare unequal to each other, so going
            // from unknown to false is a change and is raised.
            set { if (_billed == value) return; _billed = value; NotifyOfPropertyChange(nameof(Billed)); }
        }

        /// <summary>
        /// The service's billing type id (see TaskBillingType); null when unset.
        /// </summary>
        public int? BillingType
        {
            get => _billingType;
            set { if (_billingType == value) return; _billingType = value; NotifyOfPropertyChange(nameof(BillingType)); }
        }

        public decimal? BillingAmount
        {
            get => _billingAmount;
            set { if (_billingAmount == value) return; _billingAmount = value; NotifyOfPropertyChange(nameof(BillingAmount)); }
        }

        public decimal? Budget
        {
            get => _budget;
            set { if (_budget == value) return; _budget = value; NotifyOfPropertyChange(nameof(Budget)); }
        }

        public bool? Approved
        {
            get => _approved;
            set { if (_approved == value) return; _approved = value; NotifyOfPropertyChange(nameof(Approved)); }
        }

        public bool IsMilestone
        {
            get => _isMilestone;
            set { if (_isMilestone == value) return; _isMilestone = value; NotifyOfPropertyChange(nameof(IsMilestone)); }
        }

        public bool IsPrivate
        {
            get => _isPrivate;
            set { if (_isPrivate == value) return; _isPrivate = value; NotifyOfPropertyChange(nameof(IsPrivate)); }
        }

        public string TaskKey
        {
            get => _taskKey;
            set { if (_taskKey == value) return; _taskKey = value; NotifyOfPropertyChange(nameof(TaskKey)); }
        }

        public int? TaskVersionId
        {
            get => _taskVersionId;
            set { if (_taskVersionId == value) return; _taskVersionId = value; NotifyOfPropertyChange(nameof(TaskVersionId)); }
        }

        public string TaskVersionName
        {
            get => _taskVersionName;
            set { if (_taskVersionName == value) return; _taskVersionName = value; NotifyOfPropertyChange(nameof(TaskVersionName)); }
        }

        public int? TimeEntryActivityId
        {
            get => _timeEntryActivityId;
            set { if (_timeEntryActivityId == value) return; _timeEntryActivityId = value; NotifyOfPropertyChange(nameof(TimeEntryActivityId)); }
        }

        public int? WorkflowId
        {
            get => _workflowId;
            set { if (_workflowId == value) return; _workflowId = value; NotifyOfPropertyChange(nameof(WorkflowId)); }
        }

        /// <summary>
        /// Id of the query the activity was synced from; 0 for other activities.
        /// </summary>
        public int QueryId
        {
            get => _queryId;
            // Because this is a plain int, 0 is both the default of a new activity and the value
            // for one not synced from a query.
            set { if (_queryId == value) return; _queryId = value; NotifyOfPropertyChange(nameof(QueryId)); }
        }

        /// <summary>
        /// Name of the query the activity was synced from; empty for other activities.
        /// </summary>
        public string QueryName
        {
            get => _queryName;
            set { if (_queryName == value) return; _queryName = value; NotifyOfPropertyChange(nameof(QueryName)); }
        }

        /// <summary>
        /// Home page tab the activity belongs to, for reverse synchronization only.
        /// </summary>
        public HomePageTab HomePageTab
        {
            get => _homePageTab;
            set { if (_homePageTab == value) return; _homePageTab = value; NotifyOfPropertyChange(nameof(HomePageTab)); }
        }

        /// <summary>
        /// Display names of the assignees.
        /// </summary>
        public List<string> Assignees
        {
            get => _assignees;
            // List<string> does not override Equals, so the comparison is by reference. Assigning
            // a new list with the same names still raises Assignees, while adding to or removing
            // from the current list in place is never announced, since the setter is not called.
            set { if (Equals(_assignees, value)) return; _assignees = value; NotifyOfPropertyChange(nameof(Assignees)); }
        }

        /// <summary>
        /// The assignee where the service has one assignee per activity.
        /// </summary>
        public User SingleAssignee
        {
            get => _singleAssignee;
            // The static Equals handles null: null to null returns early, and null to a user or
            // back counts as a change. Between two User instances, the outcome rests on User's own
            // Equals, which decides whether a reloaded copy counts as new.
            set { if (Equals(_singleAssignee, value)) return; _singleAssignee = value; NotifyOfPropertyChange(nameof(SingleAssignee)); }
        }

        public List<CustomField> CustomFields
        {
            get => _customFields;
            // CustomFields uses the same reference comparison as Assignees: a new list always
            // notifies, and an in-place edit of the current list never does.
            set { if (Equals(_customFields, value)) return; _customFields = value; NotifyOfPropertyChange(nameof(CustomFields)); }
        }

        public bool IsCurrentUserAssignee
        {
            get => _isCurrentUserAssignee;
            // This flag is stored, not derived. It is not recomputed from Assignees or
            // SingleAssignee, so it stays as last set even when the assignees change.
            set { if (_isCurrentUserAssignee == value) return; _isCurrentUserAssignee = value; NotifyOfPropertyChange(nameof(IsCurrentUserAssignee)); }
        }

        public bool IsCurrentUserWatcher
        {
            get => _isCurrentUserWatcher;
            set { if (_isCurrentUserWatcher == value) return; _isCurrentUserWatcher = value; NotifyOfPropertyChange(nameof(IsCurrentUserWatcher)); }
        }

        public bool IsProjectMember
        {
            get => _isProjectMember;
            set { if (_isProjectMember == value) return; _isProjectMember = value; NotifyOfPropertyChange(nameof(IsProjectMember)); }
        }

        public bool CanEdit
        {
            get => _canEdit;
            // The permission flags only store what they are given. No setter in this class checks
            // CanEdit, so other properties can still be assigned while it is false.
            set { if (_canEdit == value) return; _canEdit = value; NotifyOfPropertyChange(nameof(CanEdit)); }
        }

        public bool CanDelete
        {
            get => _canDelete;
            set { if (_canDelete == value) return; _canDelete = value; NotifyOfPropertyChange(nameof(CanDelete)); }
        }

        public bool CanCreateTimeEntries
        {
            get => _canCreateTimeEntries;
            set { if (_canCreateTimeEntries == value) return; _canCreateTimeEntries = value; NotifyOfPropertyChange(nameof(CanCreateTimeEntries)); }
        }

        public bool CanViewMembersAndAssignees
        {
            get => _canViewMembersAndAssignees;
            // A bool compares by value, and the field starts false, so assigning false to a new
            // activity returns early and raises nothing.
            set { if (_canViewMembersAndAssignees == value) return; _canViewMembersAndAssignees = value; NotifyOfPropertyChange(nameof(CanViewMembersAndAssignees)); }
        }
    }
}
