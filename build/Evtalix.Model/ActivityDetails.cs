/*
 * Holds the state of one activity's details view as a change-notifying object. Each settable
 * property stores its value and raises a property-change notification through NotifyObjectBase
 * only when the new value differs from the stored one. Besides plain data (the activity, the
 * account, feature flags, and lookup lists such as types, priorities and statuses), it carries
 * delegates like History, UpdateActivity, CreateThisActivity and GetDetailsAsPdf. Callers assign
 * these delegates and invoke them later, so the object itself performs no I/O. Sub-objects for
 * time logs, assignees, a single assignee, watchers, messages, checklists and custom fields hang
 * off it, and the nested classes that define several of them follow the same compare-then-notify
 * pattern. ActivityTimeLogsData is the one piece with logic of its own: it copies a sequence of
 * time entries and writes their summed duration back to its parent's activity.
 */
namespace Evtalix.Model;

using Evtalix.Framework;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Every setter below follows one pattern: compare with the stored value, return early if equal,
/// otherwise store it and call NotifyOfPropertyChange with nameof the property, so renaming a
/// property keeps its notification name in step. The static object.Equals used for reference types
/// treats two nulls as equal and otherwise defers to the stored value's Equals, so a type that
/// overrides Equals can suppress notifications for distinct but equal instances.
/// </summary>
public class ActivityDetails : NotifyObjectBase
{
    private bool isNew;
    private AccountInfo accountInfo;
    private Activity activity;
    private bool hasTimeTracking;
    private bool hasChecklists;
    private bool hasTimeTrackingActivityField;
    private bool taskAssigneeRole;

    /// <summary>
    /// The lookup lists and sub-objects start as null until something assigns them, so code that
    /// reads them before loading has finished must allow for null.
    /// </summary>
    private IList<TimeActivity> availableTimeActivities;
    private IList<TaskType> availableTaskTypes;
    private IList<Priority> availablePriorities;
    private IList<Teams> availableTeams;
    private IList<TaskStatus> availableTaskStatuses;
    private IList<ItemVersion> availableTaskVersions;
    private IList<Category> availableTaskCategories;
    private IList<User> availableUsersToAssign;
    private SubEntityData<Attachment, Activity> attachments;
    private ActivityTimeLogsData timeLogs;
    private bool isMultiAssigneeSupported;
    /// <summary>
    /// Only this flag starts true; every other bool field here starts false, so task-type editing
    /// is allowed until something turns it off.
    /// </summary>
    private bool isTaskTypeModifySupported = true;
    private ActivityAssigneesData assignees;
    private bool isSingleAssigneeSupported;
    private ActivitySingleAssigneeData singleAssignee;
    private bool isWatchersSupported;
    private ActivityWatchersData watchers;
    private MessagesData messages;
    private ChecklistData checklists;
    private string newNote;
    private bool isPrivateNote;
    /// <summary>
    /// The two submit lists start empty rather than null, so code can add to them straight away;
    /// assigning null through their setters removes that guarantee.
    /// </summary>
    private List<Attachment> attachsToSubmit = new List<Attachment>();
    private List<User> watchersToSubmit = new List<User>();
    /// <summary>
    /// The delegate fields hold operations supplied from outside; this class stores and exposes
    /// them but never invokes any of them, so a missing delegate only fails where some caller
    /// invokes it.
    /// </summary>
    private Func<Task<IList<JournalItem>>> history;
    private Func<System.Threading.Tasks.Task> updateActivity;
    private Func<System.Threading.Tasks.Task> createThisActivity;
    /// <summary>
    /// This delegate takes a callback from int to Task; which int it passes and when it calls the
    /// callback are decided by whatever delegate gets assigned.
    /// </summary>
    private Func<Func<int, System.Threading.Tasks.Task>, System.Threading.Tasks.Task> createThisActivityWithAutoInserted;
    private Func<Task<Byte[]>> getDetailsAsPdf;

    /// <summary>
    /// IsNew only stores and announces the flag; nothing in this class chooses between
    /// CreateThisActivity and UpdateActivity based on it.
    /// </summary>
    public bool IsNew
    {
        get => isNew;
        set
        {
            if (isNew == value)
            {
                return;
            }

            isNew = value;
            NotifyOfPropertyChange(nameof(IsNew));
        }
    }

    public AccountInfo AccountInfo
    {
        get => accountInfo;
        set
        {
            if (Equals(accountInfo, value))
            {
                return;
            }

            accountInfo = value;
            NotifyOfPropertyChange(nameof(AccountInfo));
        }
    }

    public Activity Activity
    {
        get => activity;
        set
        {
            // Replacing the Activity reference notifies; changing a property of the current
            // Activity, as AddAccumulates does with ActualHours, does not pass through this setter
            // and raises nothing here.
            if (Equals(activity, value))
            {
                return;
            }

            activity = value;
            NotifyOfPropertyChange(nameof(Activity));
        }
    }

    public bool HasTimeTracking
    {
        get => hasTimeTracking;
        set
        {
            if (hasTimeTracking == value)
            {
                return;
            }

            hasTimeTracking = value;
            NotifyOfPropertyChange(nameof(HasTimeTracking));
        }
    }

    public bool HasChecklists
    {
        get => hasChecklists;
        set
        {
            if (hasChecklists == value)
            {
                return;
            }

            hasChecklists = value;
            NotifyOfPropertyChange(nameof(HasChecklists));
        }
    }

    public bool HasTimeTrackingActivityField
    {
        get => hasTimeTrackingActivityField;
        set
        {
            if (hasTimeTrackingActivityField == value)
            {
                return;
            }

            hasTimeTrackingActivityField = value;
            NotifyOfPropertyChange(nameof(HasTimeTrackingActivityField));
        }
    }

    public bool TaskAssigneeRole
    {
        get => taskAssigneeRole;
        set
        {
            if (taskAssigneeRole == value)
            {
                return;
            }

            taskAssigneeRole = value;
            NotifyOfPropertyChange(nameof(TaskAssigneeRole));
        }
    }

    public IList<TimeActivity> AvailableTimeActivities
    {
        get => availableTimeActivities;
        set
        {
            // For List<T> values the check is by reference, because List<T> does not override
            // Equals. Assigning the same instance again after changing its contents returns early
            // with no notification, so hand over a new list when the contents change.
            if (Equals(AvailableTimeActivities, value))
            {
                return;
            }

            availableTimeActivities = value;
            NotifyOfPropertyChange(nameof(AvailableTimeActivities));
        }
    }

    public IList<TaskType> AvailableTaskTypes
    {
        get => availableTaskTypes;
        set
        {
            if (Equals(AvailableTaskTypes, value))
            {
                return;
            }

            availableTaskTypes = value;
            NotifyOfPropertyChange(nameof(AvailableTaskTypes));
        }
    }

    public IList<Priority> AvailablePriorities
    {
        get => availablePriorities;
        set
        {
            if (Equals(AvailablePriorities, value))
            {
                return;
            }

            availablePriorities = value;
            NotifyOfPropertyChange(nameof(AvailablePriorities));
        }
    }

    public IList<Teams> AvailableTeams
    {
        get => availableTeams;
        set
        {
            if (Equals(AvailableTeams, value))
            {
                return;
            }

            availableTeams = value;
            NotifyOfPropertyChange(nameof(AvailableTeams));
        }
    }

    public IList<TaskStatus> AvailableTaskStatuses
    {
        get => availableTaskStatuses;
        set
        {
            if (Equals(AvailableTaskStatuses, value))
            {
                return;
            }

            availableTaskStatuses = value;
            NotifyOfPropertyChange(nameof(AvailableTaskStatuses));
        }
    }

    public IList<ItemVersion> AvailableTaskVersions
    {
        get => availableTaskVersions;
        set
        {
            if (Equals(AvailableTaskVersions, value))
            {
                return;
            }

            availableTaskVersions = value;
            NotifyOfPropertyChange(nameof(AvailableTaskVersions));
        }
    }

    public IList<Category> AvailableTaskCategories
    {
        get => availableTaskCategories;
        set
        {
            if (Equals(AvailableTaskCategories, value))
            {
                return;
            }

            availableTaskCategories = value;
            NotifyOfPropertyChange(nameof(AvailableTaskCategories));
        }
    }

    public IList<User> AvailableUsersToAssign
    {
        get => availableUsersToAssign;
        set
        {
            if (Equals(AvailableUsersToAssign, value))
            {
                return;
            }

            availableUsersToAssign = value;
            NotifyOfPropertyChange(nameof(AvailableUsersToAssign));
        }
    }

    public SubEntityData<Attachment, Activity> Attachments
    {
        get => attachments;
        set
        {
            if (Equals(Attachments, value))
            {
                return;
            }

            attachments = value;
            NotifyOfPropertyChange(nameof(Attachments));
        }
    }

    /// <summary>
    /// AddAccumulates on the assigned instance writes into the Activity of the parent it was built
    /// with, so an instance built for other details would update that parent's activity instead.
    /// </summary>
    public ActivityTimeLogsData TimeLogs
    {
        get => timeLogs;
        set
        {
            if (Equals(timeLogs, value))
            {
                return;
            }

            timeLogs = value;
            NotifyOfPropertyChange(nameof(TimeLogs));
        }
    }

    public bool IsMultiAssigneeSupported
    {
        get => isMultiAssigneeSupported;
        set
        {
            if (isMultiAssigneeSupported == value)
            {
                return;
            }

            isMultiAssigneeSupported = value;
            NotifyOfPropertyChange(nameof(IsMultiAssigneeSupported));
        }
    }

    public bool IsTaskTypeModifySupported
    {
        get => isTaskTypeModifySupported;
        set
        {
            if (isTaskTypeModifySupported == value)
            {
                return;
            }

            isTaskTypeModifySupported = value;
            NotifyOfPropertyChange(nameof(IsTaskTypeModifySupported));
        }
    }

    public ActivityAssigneesData Assignees
    {
        get => assignees;
        set
        {
            if (Equals(assignees, value))
            {
                return;
            }

            assignees = value;
            NotifyOfPropertyChange(nameof(Assignees));
        }
    }

    public bool IsSingleAssigneeSupported
    {
        get => isSingleAssigneeSupported;
        set
        {
            if (isSingleAssigneeSupported == value)
            {
                return;
            }

            isSingleAssigneeSupported = value;
            NotifyOfPropertyChange(nameof(IsSingleAssigneeSupported));
        }
    }

    public ActivitySingleAssigneeData SingleAssignee
    {
        get => singleAssignee;
        set
        {
            if (Equals(singleAssignee, value))
            {
                return;
            }

            singleAssignee = value;
            NotifyOfPropertyChange(nameof(SingleAssignee));
        }
    }

    public bool IsWatchersSupported
    {
        get => isWatchersSupported;
        set
        {
            if (isWatchersSupported == value)
            {
                return;
            }

            isWatchersSupported = value;
            NotifyOfPropertyChange(nameof(IsWatchersSupported));
        }
    }

    public ActivityWatchersData Watchers
    {
        get => watchers;
        set
        {
            if (Equals(watchers, value))
            {
                return;
            }

            watchers = value;
            NotifyOfPropertyChange(nameof(Watchers));
        }
    }

    public MessagesData Messages
    {
        get => messages;
        set
        {
            if (Equals(messages, value))
            {
                return;
            }

            messages = value;
            NotifyOfPropertyChange(nameof(Messages));
        }
    }

    public ChecklistData Checklists
    {
        get => checklists;
        set
        {
            if (Equals(checklists, value))
            {
                return;
            }

            checklists = value;
            NotifyOfPropertyChange(nameof(Checklists));
        }
    }

    public string NewNote
    {
        get => newNote;
        set
        {
            // Ordinal comparison counts two nulls as equal but treats null and an empty string as
            // different, so going from null to "" still notifies. It is also case-sensitive:
            // "Note" to "note" notifies.
            if (String.Equals(newNote, value, StringComparison.Ordinal))
            {
                return;
            }

            newNote = value;
            NotifyOfPropertyChange(nameof(NewNote));
        }
    }

    public bool IsPrivateNote
    {
        get => isPrivateNote;
        set
        {
            if (isPrivateNote == value)
            {
                return;
            }

            isPrivateNote = value;
            NotifyOfPropertyChange(nameof(IsPrivateNote));
        }
    }

    /// <summary>
    /// Notification happens only when the list reference changes; adding items to the current list
    /// raises nothing.
    /// </summary>
    public List<Attachment> AttachsToSubmit
    {
        get => attachsToSubmit;
        set
        {
            if (Equals(AttachsToSubmit, value))
            {
                return;
            }

            attachsToSubmit = value;
            NotifyOfPropertyChange(nameof(AttachsToSubmit));
        }
    }

    public List<User> WatchersToSubmit
    {
        get => watchersToSubmit;
        set
        {
            if (Equals(WatchersToSubmit, value))
            {
                return;
            }

            watchersToSubmit = value;
            NotifyOfPropertyChange(nameof(WatchersToSubmit));
        }
    }

    public Func<Task<IList<JournalItem>>> History
    {
        get => history;
        set
        {
            // Delegate equality compares target and method, so reassigning the same method bound
            // to the same object is a no-op. A lambda that captures variables gets a new closure
            // object each time it is created, so assigning it counts as a change.
            if (Equals(History, value))
            {
                return;
            }

            history = value;
            NotifyOfPropertyChange(nameof(History));
        }
    }

    public Func<System.Threading.Tasks.Task> UpdateActivity
    {
        get => updateActivity;
        set
        {
            if (Equals(UpdateActivity, value))
            {
                return;
            }

            updateActivity = value;
            NotifyOfPropertyChange(nameof(UpdateActivity));
        }
    }

    public Func<System.Threading.Tasks.Task> CreateThisActivity
    {
        get => createThisActivity;
        set
        {
            if (Equals(CreateThisActivity, value))
            {
                return;
            }

            createThisActivity = value;
            NotifyOfPropertyChange(nameof(CreateThisActivity));
        }
    }

    public Func<Func<int, System.Threading.Tasks.Task>, System.Threading.Tasks.Task> CreateThisActivityWithAutoInserted
    {
        get => createThisActivityWithAutoInserted;
        set
        {
            if (Equals(CreateThisActivityWithAutoInserted, value))
            {
                return;
            }

            createThisActivityWithAutoInserted = value;
            NotifyOfPropertyChange(nameof(CreateThisActivityWithAutoInserted));
        }
    }

    /// <summary>
    /// CustomFields is created once with the object and has no setter, so its reference never
    /// changes and never notifies; callers update its Data instead.
    /// </summary>
    public ActivityCustomFieldsData CustomFields { get; } = new ActivityCustomFieldsData();

    /// <summary>
    /// The activity's custom fields restricted away from the project's portfolio.
    /// </summary>
    public Func<Task<IList<CustomField>>> RestrictCustomFields { get; set; }

    public Func<Task<byte[]>> GetDetailsAsPdf
    {
        get => getDetailsAsPdf;
        set
        {
            if (Equals(GetDetailsAsPdf, value))
            {
                return;
            }

            getDetailsAsPdf = value;
            NotifyOfPropertyChange(nameof(GetDetailsAsPdf));
        }
    }

    /// <summary>
    /// The parent given here goes to the SubEntityData base, and AddAccumulates reaches the owning
    /// details through the base's Parent to find the activity whose hours it sets.
    /// </summary>
    public class ActivityTimeLogsData : SubEntityData<TimeEntry, ActivityDetails>
    {
        public ActivityTimeLogsData(ActivityDetails parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns the entries read from the service and sets the activity's actual hours to
        /// their total.
        /// </summary>
        public IList<TimeEntry> AddAccumulates(IEnumerable<TimeEntry> entries)
        {
            // Copying into a new list enumerates the input once, so a lazy query is not run twice
            // by the sum and the return. The caller also gets a list that later changes to the
            // source do not affect; a null sequence makes the List constructor throw
            // ArgumentNullException.
            var list = new List<TimeEntry>(entries);
            // Starting from zero means an empty input sets ActualHours to 0, overwriting whatever
            // value the activity had before.
            decimal total = 0;
            // Example: durations 1.5, 2.25 and 0.25 give a total of 4.0. Decimal addition throws
            // OverflowException rather than wrapping if the sum leaves the decimal range.
            foreach (var entry in list) total += entry.Duration;
            // The null-conditional check skips the write when there is no parent or the parent has
            // no activity yet; the list is returned either way. The write changes the Activity
            // object in place, so ActivityDetails raises no Activity notification for it.
            if (Parent?.Activity != null) Parent.Activity.ActualHours = total;
            return list;
        }
    }

    /// <summary>
    /// The activity's custom fields as the details show them (Data), read again when the project
    /// changes.
    /// </summary>
    public class ActivityCustomFieldsData : NotifyObjectBase
    {
        /// <summary>
        /// Data holds the task itself rather than its result, so consumers await it and several
        /// readers can share one read without repeating it. Setting it raises no property-change
        /// notification despite the NotifyObjectBase base.
        /// </summary>
        public Task<IList<CustomField>> Data { get; set; }
    }

    /// <summary>
    /// All and Available return lists to show, Add takes an array so several project members can be
    /// added in one call, and Remove takes one assignee at a time; every delegate is assigned from
    /// outside through the same compare-then-notify setter.
    /// </summary>
    public class ActivityAssigneesData : NotifyObjectBase
    {
        private Func<Task<IList<TaskAssignee>>> all;
        private Func<Task<IList<ProjectMember>>> available;

        /// <summary>
        /// The members of the activity's project, as read for the details.
        /// </summary>
        public Task<IList<ProjectMember>> Members { get; set; }
        private Func<ProjectMember[], System.Threading.Tasks.Task> add;
        private Func<TaskAssignee, System.Threading.Tasks.Task> remove;
        private Func<System.Threading.Tasks.Task> done;
        private Func<System.Threading.Tasks.Task> unDone;

        public Func<Task<IList<TaskAssignee>>> All
        {
            get => all;
            set
            {
                if (Equals(All, value))
                {
                    return;
                }

                all = value;
                NotifyOfPropertyChange(nameof(All));
            }
        }

        public Func<Task<IList<ProjectMember>>> Available
        {
            get => available;
            set
            {
                if (Equals(Available, value))
                {
                    return;
                }

                available = value;
                NotifyOfPropertyChange(nameof(Available));
            }
        }

        public Func<ProjectMember[], System.Threading.Tasks.Task> Add
        {
            get => add;
            set
            {
                if (Equals(Add, value))
                {
                    return;
                }

                add = value;
                NotifyOfPropertyChange(nameof(Add));
            }
        }

        public Func<TaskAssignee, System.Threading.Tasks.Task> Remove
        {
            get => remove;
            set
            {
                if (Equals(Remove, value))
                {
                    return;
                }

                remove = value;
                NotifyOfPropertyChange(nameof(Remove));
            }
        }

        /// <summary>
        /// Done and UnDone take no arguments, so whatever they act on has to be bound into the
        /// delegate when it is assigned.
        /// </summary>
        public Func<System.Threading.Tasks.Task> Done
        {
            get => done;
            set
            {
                if (Equals(Done, value))
                {
                    return;
                }

                done = value;
                NotifyOfPropertyChange(nameof(Done));
            }
        }

        public Func<System.Threading.Tasks.Task> UnDone
        {
            get => unDone;
            set
            {
                if (Equals(UnDone, value))
                {
                    return;
                }

                unDone = value;
                NotifyOfPropertyChange(nameof(UnDone));
            }
        }
    }

    /// <summary>
    /// Only a source of users to choose from lives here; this group has no add or remove delegates,
    /// unlike the assignee and watcher groups.
    /// </summary>
    public class ActivitySingleAssigneeData : NotifyObjectBase
    {
        private Func<Task<IList<User>>> available;

        public Func<Task<IList<User>>> Available
        {
            get => available;
            set
            {
                if (Equals(Available, value))
                {
                    return;
                }

                available = value;
                NotifyOfPropertyChange(nameof(Available));
            }
        }
    }

    /// <summary>
    /// This group mirrors ActivityAssigneesData but works with User rather than ProjectMember and
    /// TaskAssignee, and it has no Done or UnDone.
    /// </summary>
    public class ActivityWatchersData : NotifyObjectBase
    {
        private Func<Task<IList<User>>> all;
        private Func<Task<IList<User>>> available;
        /// <summary>
        /// Add takes an array so several users go in one call, whereas Remove takes a single user.
        /// </summary>
        private Func<User[], System.Threading.Tasks.Task> add;
        private Func<User, System.Threading.Tasks.Task> remove;

        public Func<Task<IList<User>>> All
        {
            get => all;
            set
            {
                if (Equals(All, value))
                {
                    return;
                }

                all = value;
                NotifyOfPropertyChange(nameof(All));
            }
        }

        public Func<Task<IList<User>>> Available
        {
            get => available;
            set
            {
                if (Equals(Available, value))
                {
                    return;
                }

                available = value;
                NotifyOfPropertyChange(nameof(Available));
            }
        }

        public Func<User[], System.Threading.Tasks.Task> Add
        {
            get => add;
            set
            {
                if (Equals(Add, value))
                {
                    return;
                }

                add = value;
                NotifyOfPropertyChange(nameof(Add));
            }
        }

        public Func<User, System.Threading.Tasks.Task> Remove
        {
            get => remove;
            set
            {
                if (Equals(Remove, value))
                {
                    return;
                }

                remove = value;
                NotifyOfPropertyChange(nameof(Remove));
            }
        }
    }
}
