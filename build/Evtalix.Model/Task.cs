/*
 * Holds one task's data as a model that reports changes. Each property keeps a private field, and
 * its setter returns early when the incoming value equals the stored one; otherwise it stores the
 * value and calls raisePropertyChanged, which forwards to NotifyOfPropertyChange. Most properties
 * override abstract members of TaskModelAdapter, and the rest are added here. No setter touches
 * another property, so an id and its matching name stay in step only if the caller assigns both.
 * Validate checks the required ids after the base checks, and ToString supplies the label its
 * error messages use.
 */
using System;
using System.Collections.Generic;
using Evtalix.Model.Adapters;

namespace Evtalix.Model
{
    /// <summary>
    /// Concrete task model; each setter returns early on an equal value, so PropertyChanged fires
    /// only on a real change.
    /// </summary>
    public class Task : TaskModelAdapter, ICustomFieldsContainer
    {
        /// <summary>
        /// Each backing field is read and written only by its own property. The constructor sets
        /// nothing, so every field starts at its type default: 0, false or null.
        /// </summary>
        private HomePageTab _homePageTab;
        private int _taskId;
        private string _name;
        private string _description;
        private int _taskTypeId;
        private string _taskTypeName;
        private int? _parentId;
        private string _parentName;
        private int _projectId;
        private string _projectName;
        private int _taskStatusId;
        private string _taskStatusName;
        private bool _taskStatusTreatAsCompleted;
        private bool _taskStatusTreatAsHold;
        private int _priorityId;
        private string _priorityName;
        private int _categoryId;
        private int _creatorId;
        private int _progress;
        private bool? _approved;
        private decimal? _estimatedHours;
        private int? _duration;
        private decimal? _hoursLeft;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private bool? _isEndDateSelected;
        private DateTime? _actualCompletionDate;
        private DateTime? _creationDate;
        private DateTime? _fixedDate;
        private DateTime? _lastModificationDate;
        private int _wbsNumber;
        private bool _canEdit;
        private bool _canDelete;
        private bool _canCreateTimeEntries;
        private List<CustomFieldValuePair> _customFields;

        /// <summary>
        /// Sets no property, so no PropertyChanged is raised while constructing. A new task has
        /// ProjectId 0, so it fails Validate until the required ids are assigned.
        /// </summary>
        public Task() { }

        /// <summary>
        /// Reference to UI Home Tab. for reverse synchronization only.
        /// </summary>
        public HomePageTab HomePageTab
        {
            get { return _homePageTab; }
            set
            {
                // Reference comparison, so assigning the same tab again raises no notification.
                if (_homePageTab == value)
                    return;

                // The field is assigned before the notification, so a handler that reads
                // HomePageTab during the event sees the new tab rather than the old one.
                _homePageTab = value;
                raisePropertyChanged(nameof(HomePageTab));
            }
        }

        /// <summary>
        /// Id mirrors TaskId, so it stays 0 until a TaskId is assigned.
        /// </summary>
        public override string Id { get { return TaskId.ToIdString(); } }

        public override int TaskId
        {
            get { return _taskId; }
            set
            {
                // Ids compare by value, and 0 is also the default, so assigning 0 to a new task
                // raises nothing.
                if (_taskId == value)
                    return;

                _taskId = value;
                // Only TaskId is announced here. Id is computed from TaskId on each read and
                // raises no notification of its own in this setter.
                raisePropertyChanged(nameof(TaskId));
            }
        }

        public override string Name
        {
            get { return _name; }
            set
            {
                // Ordinal comparison: a case-only change still counts as a change and raises a
                // notification.
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;

                // Name is the text ToString puts in quotes, so it also appears in every Validate
                // error message.
                _name = value;
                raisePropertyChanged(nameof(Name));
            }
        }

        public override string Description
        {
            get { return _description; }
            set
            {
                // Ordinal equality treats null and the empty string as different values. Changing
                // a null Description to "" therefore stores it and raises a notification.
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;

                _description = value;
                raisePropertyChanged(nameof(Description));
            }
        }

        public override int TaskTypeId
        {
            get { return _taskTypeId; }
            set
            {
                if (_taskTypeId == value)
                    return;

                _taskTypeId = value;
                raisePropertyChanged(nameof(TaskTypeId));
            }
        }

        public override string TaskTypeName
        {
            get { return _taskTypeName; }
            set
            {
                if (string.Equals(_taskTypeName, value, StringComparison.Ordinal)) return;

                _taskTypeName = value;
                raisePropertyChanged(nameof(TaskTypeName));
            }
        }

        public override int? ParentId
        {
            get { return _parentId; }
            set
            {
                // Nullable.Equals treats null and null as equal, so clearing an already empty
                // parent is silent.
                if (Nullable.Equals(_parentId, value))
                    return;

                _parentId = value;
                raisePropertyChanged(nameof(ParentId));
            }
        }

        public override string ParentName
        {
            get { return _parentName; }
            set
            {
                if (string.Equals(_parentName, value, StringComparison.Ordinal)) return;

                _parentName = value;
                raisePropertyChanged(nameof(ParentName));
            }
        }

        public override int ProjectId
        {
            get { return _projectId; }
            set
            {
                if (_projectId == value)
                    return;

                // Validate treats 0 as unset, but the setter accepts it like any other value. A
                // project cleared to 0 is only caught when Validate runs.
                _projectId = value;
                raisePropertyChanged(nameof(ProjectId));
            }
        }

        public override string ProjectName
        {
            get { return _projectName; }
            set
            {
                if (string.Equals(_projectName, value, StringComparison.Ordinal)) return;

                _projectName = value;
                raisePropertyChanged(nameof(ProjectName));
            }
        }

        public override int TaskStatusId
        {
            get { return _taskStatusId; }
            set
            {
                if (_taskStatusId == value)
                    return;

                _taskStatusId = value;
                raisePropertyChanged(nameof(TaskStatusId));
            }
        }

        public override string TaskStatusName
        {
            get { return _taskStatusName; }
            set
            {
                if (string.Equals(_taskStatusName, value, StringComparison.Ordinal)) return;

                _taskStatusName = value;
                raisePropertyChanged(nameof(TaskStatusName));
            }
        }

        public override bool TaskStatusTreatAsCompleted
        {
            get { return _taskStatusTreatAsCompleted; }
            set
            {
                if (_taskStatusTreatAsCompleted == value)
                    return;

                // Both treat-as flags are stored independently and may be true at once. Neither
                // setter clears the other, and neither is derived from TaskStatusId.
                _taskStatusTreatAsCompleted = value;
                raisePropertyChanged(nameof(TaskStatusTreatAsCompleted));
            }
        }

        public override bool TaskStatusTreatAsHold
        {
            get { return _taskStatusTreatAsHold; }
            set
            {
                if (_taskStatusTreatAsHold == value)
                    return;

                _taskStatusTreatAsHold = value;
                raisePropertyChanged(nameof(TaskStatusTreatAsHold));
            }
        }

        public override int PriorityId
        {
            get { return _priorityId; }
            set
            {
                if (_priorityId == value)
                    return;

                _priorityId = value;
                raisePropertyChanged(nameof(PriorityId));
            }
        }

        public override string PriorityName
        {
            get { return _priorityName; }
            set
            {
                if (string.Equals(_priorityName, value, StringComparison.Ordinal)) return;

                _priorityName = value;
                raisePropertyChanged(nameof(PriorityName));
            }
        }

        /// <summary>
        /// Not part of the adapter contract and not checked by Validate, so 0 is allowed here.
        /// </summary>
        public int CategoryId
        {
            get { return _categoryId; }
            set
            {
                if (_categoryId == value)
                    return;

                _categoryId = value;
                raisePropertyChanged(nameof(CategoryId));
            }

        }

        /// <summary>
        /// User that creates (syncs) this task. Cannot be 0.
        /// </summary>
        public int CreatorId
        {
            get { return _creatorId; }
            set
            {
                if (_creatorId == value)
                    return;

                _creatorId = value;
                raisePropertyChanged(nameof(CreatorId));
            }
        }

        /// <summary>
        /// Stored unclamped; any int is accepted, including values outside 0 to 100.
        /// </summary>
        public override int Progress
        {
            get { return _progress; }
            set
            {
                if (_progress == value)
                    return;

                _progress = value;
                raisePropertyChanged(nameof(Progress));
            }
        }

        public bool? Approved
        {
            get { return _approved; }
            set
            {
                // Three-state compare: going from null to false counts as a change, because
                // Nullable.Equals(null, false) is false, so false is stored and announced. Going
                // from false to false raises nothing.
                if (Nullable.Equals(_approved, value))
                    return;

                _approved = value;
                raisePropertyChanged(nameof(Approved));
            }
        }

        public override decimal? EstimatedHours
        {
            get { return _estimatedHours; }
            set
            {
                // decimal equality is by value, so 1.0 and 1.00 count as equal and raise nothing.
                if (Nullable.Equals(_estimatedHours, value))
                    return;

                _estimatedHours = value;
                raisePropertyChanged(nameof(EstimatedHours));
            }
        }

        /// <summary>
        /// In Days
        /// </summary>
        public int? Duration
        {
            get { return _duration; }
            set
            {
                // Held as given. The setter does not derive it from StartDate and EndDate, and
                // setting those dates does not update it.
                if (Nullable.Equals(_duration, value))
                    return;

                _duration = value;
                raisePropertyChanged(nameof(Duration));
            }
        }

        public decimal? HoursLeft
        {
            get { return _hoursLeft; }
            set
            {
                // Not computed from EstimatedHours or Progress. Each of the three is stored
                // independently, and a negative value is accepted like any other.
                if (Nullable.Equals(_hoursLeft, value))
                    return;

                _hoursLeft = value;
                raisePropertyChanged(nameof(HoursLeft));
            }
        }

        public override DateTime? StartDate
        {
            get { return _startDate; }
            set
            {
                // DateTime equality compares ticks only, so a change of Kind alone raises no
                // notification.
                if (Nullable.Equals(_startDate, value))
                    return;

                _startDate = value;
                raisePropertyChanged(nameof(StartDate));
            }
        }

        public override DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                // The setter does not compare with StartDate, so an EndDate earlier than StartDate
                // is stored as given.
                if (Nullable.Equals(_endDate, value))
                    return;

                _endDate = value;
                raisePropertyChanged(nameof(EndDate));
            }
        }

        /// <summary>
        /// Tri-state: null is kept distinct from false and is compared as its own value.
        /// </summary>
        public bool? IsEndDateSelected
        {
            get { return _isEndDateSelected; }
            set
            {
                if (Nullable.Equals(_isEndDateSelected, value))
                    return;

                _isEndDateSelected = value;
                raisePropertyChanged(nameof(IsEndDateSelected));
            }
        }

        public override DateTime? ActualCompletionDate
        {
            get { return _actualCompletionDate; }
            set
            {
                // Not tied to TaskStatusTreatAsCompleted. Setting that flag assigns no date here,
                // and setting a date changes no flag.
                if (Nullable.Equals(_actualCompletionDate, value))
                    return;

                _actualCompletionDate = value;
                raisePropertyChanged(nameof(ActualCompletionDate));
            }
        }

        public DateTime? CreationDate
        {
            get { return _creationDate; }
            set
            {
                // Filled only by assignment. Constructing a task leaves it null rather than
                // setting it to the current time.
                if (Nullable.Equals(_creationDate, value))
                    return;

                _creationDate = value;
                raisePropertyChanged(nameof(CreationDate));
            }
        }

        /// <summary>
        /// Used for comparison
        /// </summary>
        public DateTime? FixedDate
        {
            get { return _fixedDate; }
            set
            {
                if (Nullable.Equals(_fixedDate, value))
                    return;

                _fixedDate = value;
                raisePropertyChanged(nameof(FixedDate));
            }
        }

        public DateTime? LastModificationDate
        {
            get { return _lastModificationDate; }
            set
            {
                // Nothing in this class updates this when other properties change. It holds
                // whatever value was last assigned to it.
                if (Nullable.Equals(_lastModificationDate, value))
                    return;

                _lastModificationDate = value;
                raisePropertyChanged(nameof(LastModificationDate));
            }
        }

        public int WBSNumber
        {
            get { return _wbsNumber; }
            set
            {
                // Any int is stored. Nothing here assigns numbers in sequence or keeps WBSNumber
                // unique across tasks.
                if (_wbsNumber == value)
                    return;

                _wbsNumber = value;
                raisePropertyChanged(nameof(WBSNumber));
            }
        }

        /// <summary>
        /// The Can flags are only stored, and no setter in this class checks them. For example,
        /// CanEdit false does not stop Name or any other property from being assigned.
        /// </summary>
        public bool CanEdit
        {
            get { return _canEdit; }
            set
            {
                if (_canEdit == value)
                    return;

                _canEdit = value;
                raisePropertyChanged(nameof(CanEdit));
            }
        }

        public bool CanDelete
        {
            get { return _canDelete; }
            set
            {
                if (_canDelete == value)
                    return;

                _canDelete = value;
                raisePropertyChanged(nameof(CanDelete));
            }
        }

        public bool CanCreateTimeEntries
        {
            get { return _canCreateTimeEntries; }
            set
            {
                if (_canCreateTimeEntries == value)
                    return;

                _canCreateTimeEntries = value;
                raisePropertyChanged(nameof(CanCreateTimeEntries));
            }
        }

        /// <summary>
        /// Only replacing the list raises a notification; adding to or removing from it raises
        /// none.
        /// </summary>
        public List<CustomFieldValuePair> CustomFields
        {
            // Starts null and, unlike Attachments in the base class, is not created on first read.
            // Callers must check for null before iterating or adding.
            get { return _customFields; }
            set
            {
                // Reference comparison: a new list with the same contents still counts as a
                // change.
                if (_customFields == value)
                    return;

                _customFields = value;
                raisePropertyChanged(nameof(CustomFields));
            }
        }

        /// <summary>
        /// Runs the base checks first, then rejects a task whose project, status, type or priority
        /// id is 0, since 0 means unset.
        /// </summary>
        public override void Validate()
        {
            // If the base checks throw, none of the checks below run.
            base.Validate();

            // Each check throws on its own, so only the first missing field is reported; the
            // message text comes from ToString.
            if (ProjectId == 0)
                throw new InvalidOperationException(string.Format("{0} has empty Project", this));

            // Example: with ProjectId 5, TaskStatusId 0, Name "Draft" and TaskId 12, the project
            // check passes and this throws "'Draft' (ID:12) has empty Task Status".
            if (TaskStatusId == 0)
                throw new InvalidOperationException(string.Format("{0} has empty Task Status", this));

            // Checks run in the order project, status, type, priority. A task missing both type
            // and priority therefore reports only the type.
            if (TaskTypeId == 0)
                throw new InvalidOperationException(string.Format("{0} has empty Task Type", this));

            // Priority is the last check. CreatorId is not checked by this override, so a
            // CreatorId of 0 does not cause it to throw.
            if (PriorityId == 0)
                throw new InvalidOperationException(string.Format("{0} has empty Priority", this));
        }

        /// <summary>
        /// Example: Name "Draft" with TaskId 12 gives "'Draft' (ID:12)"; a null Name gives "''
        /// (ID:12)".
        /// </summary>
        public override string ToString()
        {
            // Uses only Name and TaskId, so two unsaved tasks with TaskId 0 and the same Name
            // produce identical text in messages.
            return string.Format("'{0}' (ID:{1})", Name, TaskId);
        }
    }
}
