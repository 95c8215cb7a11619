/*
 * Wraps an Outlook TaskItem as a task entity. Built-in task fields (subject, body, dates, status,
 * work) are read and written directly on the item. Extra fields such as IDs, names, hours and
 * flags go through UserPropertyWrapper instances that share the item's UserProperties collection.
 * Each wrapper is built with a callback that raises change notification for its adapter property,
 * and BindProperties re-raises notifications that arrive under Outlook field names under the
 * adapter's own names. Hours are also mirrored into TotalWork/ActualWork as minutes, and the
 * modification time is split across a date field and a seconds field. Dispose releases every
 * wrapper and the UserProperties COM object before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Extensions;
using static Evtalix.Office.Outlook.Suppressor;
using Evtalix.Office.Outlook.Properties;
using Evtalix.Services;
using Microsoft.Office.Interop.Outlook;
using NLog;

namespace Evtalix.Office.Outlook.Adapters
{
    /// <summary>
    /// The debugger display reads TaskId, which goes through the ID user property wrapper, so
    /// viewing an instance in the debugger reads from the COM item.
    /// </summary>
    [DebuggerDisplay("Item#{TaskId}")]
    public class TaskAdapter : EntityAdapterBase, ITaskAdapter
    {
        /// <summary>
        /// One logger shared by all instances; Attachments uses it to log enumeration failures
        /// before rethrowing.
        /// </summary>
        protected static readonly Logger _logger = LogManager.GetLogger("TaskAdapter");
        /// <summary>
        /// Read once from the item in the constructor and handed to every wrapper. Dispose releases
        /// it and sets it to null, so no wrapper may be used after Dispose.
        /// </summary>
        private UserProperties _userProperties;

        /// <summary>
        /// These static getters give the user-property names the values are stored under. Most come
        /// from the OlResx resources, so the stored field names follow those resource strings.
        /// </summary>
        public static string PropertyCreator
        {
            get { return OlResx.AddinConstants_IssueCreator; }
        }

        public static string PropertyParent
        {
            // ReSharper disable once InconsistentNaming
            get { return OlResx.AddinConstants_IssueParent; }
        }

        public static string PropertyParentId
        {
            // ReSharper disable once InconsistentNaming
            get { return OlResx.AddinConstants_IssueParentId; }
        }

        public static string PropertyPriorityID
        {
            get { return OlResx.AddinConstants_IssuePriorityId; }
        }

        public static string PropertyProject
        {
            get { return OlResx.AddinConstants_IssueProject; }
        }

        public static string PropertyProjectId
        {
            get { return OlResx.AddinConstants_IssueProjectId; }
        }

        public static string PropertyHoursLeft
        {
            get { return OlResx.AddinConstants_HoursLeft; }
        }

        public static string PropertyEstimatedHours
        {
            get { return OlResx.AddinConstants_EstimatedHours; }
        }

        public static string PropertyActualHours
        {
            get { return OlResx.AddinConstants_ActualHours; }
        }

        public static string PropertyChildsEstimatedHours
        {
            get { return OlResx.AddinConstants_ChildsEstimatedHours; }
        }

        /// <summary>
        /// A fixed literal rather than a resource string, so this field name is the same for every
        /// product and culture.
        /// </summary>
        public static string PropertyUniqueID
        {
            get { return "UniqueID"; }
        }

        public static string PropertyLastModificationDate
        {
            get { return OlResx.AddinConstants_ModifiedDate; }
        }

        /// <summary>
        /// Built from the modification-date name plus " Seconds", so the seconds field always
        /// shares that field's prefix.
        /// </summary>
        public static string PropertyLastModificationDateSeconds
        {
            get { return OlResx.AddinConstants_ModifiedDate + " Seconds"; }
        }

        public static string PropertyConvertedFromEntryID
        {
            // A fixed literal, as with UniqueID.
            get { return "Converted From EntryID"; }
        }

        public static string PropertyProjectCompleted
        {
            get
            {
                // The name depends on the running product: Redmine builds use "Project Closed",
                // all others "Project Completed".
                return ProductInfo.Current.IsRedmine ? "Project Closed" : "Project Completed";
            }
        }

        #region Properties

        /// <summary>
        /// Casts the item held by the base class back to TaskItem. Every built-in field accessor in
        /// this class goes through this cast.
        /// </summary>
        public TaskItem TaskItem { get { return (TaskItem)Item; } }

        #endregion Properties

        #region Infos

        /// <summary>
        /// Each wrapper binds one user-property name and Outlook type to a typed value. IDs use
        /// int?, hours use decimal, and most names are plain text.
        /// </summary>
        private readonly UserPropertyWrapper<string> _creatorNameProperty;
        private readonly UserPropertyWrapper<string> _parentIdProperty;
        private readonly UserPropertyWrapper<string> _parentNameProperty;
        private readonly UserPropertyWrapper<int?> _priorityIdProperty;
        private readonly UserPropertyWrapper<string> _priorityNameProperty;
        private readonly UserPropertyWrapper<int?> _projectIdProperty;
        private readonly UserPropertyWrapper<string> _projectNameProperty;
        private readonly UserPropertyWrapper<int?> _taskIdProperty;
        private readonly UserPropertyWrapper<int?> _taskStatusIdProperty;
        private readonly UserPropertyWrapper<string> _taskStatusNameProperty;
        private readonly UserPropertyWrapper<int?> _taskTypeIdProperty;
        private readonly UserPropertyWrapper<string> _taskTypeNameProperty;
        private readonly UserPropertyWrapper<decimal> _hoursLeftProperty;
        private readonly UserPropertyWrapper<decimal> _actualHoursProperty;
        private readonly UserPropertyWrapper<decimal> _estimatedHoursProperty;
        private readonly UserPropertyWrapper<decimal> _taskChildsEstimatedHoursProperty;
        private readonly UserPropertyWrapper<string> _taskVersionNameProperty;
        private readonly UserPropertyWrapper<bool?> _taskBilledProperty;
        private readonly UserPropertyWrapper<string> _uniqueIDProperty;
        private readonly UserPropertyWrapper<string> _convertedFromEntryIDProperty;
        private readonly UserPropertyWrapper<DateTime> _lastModificationDateProperty;
        /// <summary>
        /// Holds only the seconds part of LastModificationDate; the date field above holds the
        /// rest.
        /// </summary>
        private readonly UserPropertyWrapper<int> _lastModificationDatePropertySeconds;
        private readonly UserPropertyWrapper<bool> _isMilestoneProperty;
        private readonly UserPropertyWrapper<string> _taskKeyProperty;
        /// <summary>
        /// Cache for FolderPath, filled on first successful lookup.
        /// </summary>
        private string _folderPath;

        #endregion Infos

        #region Constructors

        /// <summary>
        /// IsNotifying is set before any wrapper exists. Each wrapper receives this adapter, the
        /// shared UserProperties collection, a field name (some vary by product through
        /// ProductInfo.Current), a notification callback and an Outlook field type.
        /// </summary>
        public TaskAdapter(TaskItem taskItem, bool isnotify = false)
            : base(taskItem)
        {
            IsNotifying = isnotify;
            _userProperties = taskItem.UserProperties;
            _taskIdProperty = new UserPropertyWrapper<int?>(this, _userProperties, ProductInfo.Current.PropertyIDName, () => NotifyOfPropertyChange(() => TaskId), OlUserPropertyType.olInteger) { DoNotFormatIntegerType = true };
            _projectIdProperty = new UserPropertyWrapper<int?>(this, _userProperties, PropertyProjectId, () => NotifyOfPropertyChange(() => ProjectId), OlUserPropertyType.olInteger) { DoNotFormatIntegerType = true };
            _projectNameProperty = new UserPropertyWrapper<string>(this, _userProperties, PropertyProject, () => NotifyOfPropertyChange(() => ProjectName), OlUserPropertyType.olText);
            _taskStatusNameProperty = new UserPropertyWrapper<string>(this, _userProperties, ProductInfo.Current.PropertyTaskStatusName, () => NotifyOfPropertyChange(() => TaskStatusName), OlUserPropertyType.olText);
            // Status ID, priority ID, task type ID, the converted-from entry ID and the seconds
            // field are created with isVisible: false; all other wrappers use the default.
            _taskStatusIdProperty = new UserPropertyWrapper<int?>(this, _userProperties, ProductInfo.Current.PropertyTaskStatusIdName, () => NotifyOfPropertyChange(() => TaskStatusId), OlUserPropertyType.olInteger, isVisible: false) { DoNotFormatIntegerType = true };
            _priorityNameProperty = new UserPropertyWrapper<string>(this, _userProperties, ProductInfo.Current.PropertyTaskPriorityName, () => NotifyOfPropertyChange(() => PriorityName), OlUserPropertyType.olText);
            _priorityIdProperty = new UserPropertyWrapper<int?>(this, _userProperties, PropertyPriorityID, () => NotifyOfPropertyChange(() => PriorityId), OlUserPropertyType.olInteger, isVisible: false) { DoNotFormatIntegerType = true };
            _taskTypeIdProperty = new UserPropertyWrapper<int?>(this, _userProperties, ProductInfo.Current.PropertyTaskTypeIdName, () => NotifyOfPropertyChange(() => TaskTypeId), OlUserPropertyType.olInteger, isVisible: false) { DoNotFormatIntegerType = true };
            _taskTypeNameProperty = new UserPropertyWrapper<string>(this, _userProperties, ProductInfo.Current.PropertyTaskTypeName, () => NotifyOfPropertyChange(() => TaskTypeName), OlUserPropertyType.olText);
            // The parent ID is stored as text rather than olInteger; ParentId converts it in both
            // directions.
            _parentIdProperty = new UserPropertyWrapper<string>(this, _userProperties, PropertyParentId, () => NotifyOfPropertyChange(() => ParentId), OlUserPropertyType.olText);
            _parentNameProperty = new UserPropertyWrapper<string>(this, _userProperties, PropertyParent, () => NotifyOfPropertyChange(() => ParentName), OlUserPropertyType.olText);
            _hoursLeftProperty = new UserPropertyWrapper<decimal>(this, _userProperties, PropertyHoursLeft, () => NotifyOfPropertyChange(() => HoursLeft), OlUserPropertyType.olNumber);
            _actualHoursProperty = new UserPropertyWrapper<decimal>(this, _userProperties, PropertyActualHours, () => NotifyOfPropertyChange(() => ActualHours), OlUserPropertyType.olNumber);
            _estimatedHoursProperty = new UserPropertyWrapper<decimal>(this, _userProperties, PropertyEstimatedHours, () => NotifyOfPropertyChange(() => EstimatedHours), OlUserPropertyType.olNumber);
            _taskChildsEstimatedHoursProperty = new UserPropertyWrapper<decimal>(this, _userProperties, PropertyChildsEstimatedHours, () => NotifyOfPropertyChange(() => ChildsEstimatedHours), OlUserPropertyType.olNumber);
            _creatorNameProperty = new UserPropertyWrapper<string>(this, _userProperties, PropertyCreator, () => NotifyOfPropertyChange(() => CreatorName), OlUserPropertyType.olText);
            _taskVersionNameProperty = new UserPropertyWrapper<string>(this, _userProperties, ProductInfo.Current.PropertyTaskVersion, () => NotifyOfPropertyChange(() => TaskVersionName), OlUserPropertyType.olText);
            _taskBilledProperty = new UserPropertyWrapper<bool?>(this, _userProperties, ProductInfo.Current.PropertyTaskBilled, () => NotifyOfPropertyChange(() => TaskBilled), OlUserPropertyType.olYesNo);
            _isMilestoneProperty = new UserPropertyWrapper<bool>(this, _userProperties, ProductInfo.Current.PropertyMilestone, () => NotifyOfPropertyChange(() => IsMilestone), OlUserPropertyType.olYesNo);
            _taskKeyProperty = new UserPropertyWrapper<string>(this, _userProperties, ProductInfo.Current.PropertyTaskKey, () => NotifyOfPropertyChange(() => TaskKey), OlUserPropertyType.olText);
            _uniqueIDProperty = new UserPropertyWrapper<string>(this, _userProperties, PropertyUniqueID, () => NotifyOfPropertyChange(() => UniqueID), OlUserPropertyType.olText);
            // Empty callback: changes to this field raise no property notification.
            _convertedFromEntryIDProperty = new UserPropertyWrapper<string>(this, _userProperties, PropertyConvertedFromEntryID, () => { }, OlUserPropertyType.olText, isVisible: false);
            _lastModificationDateProperty = new UserPropertyWrapper<DateTime>(this, _userProperties, PropertyLastModificationDate, () => NotifyOfPropertyChange(() => LastModificationDate), OlUserPropertyType.olDateTime);
            // Also silent, because LastModificationDate is reported through the date field's
            // callback.
            _lastModificationDatePropertySeconds = new UserPropertyWrapper<int>(this, _userProperties, PropertyLastModificationDateSeconds, () => { }, OlUserPropertyType.olInteger, isVisible: false);

            // Subscribed only after every wrapper exists, since the handler raises notifications
            // for wrapper-backed properties such as EstimatedHours. Dispose removes it.
            PropertyChanged += BindProperties;
        }

        #endregion Constructors

        public override bool UnRead
        {
            get { return base.UnRead; }
            set
            {
                // Marking a completed task as unread is ignored. Marking any task as read always
                // passes through to the base.
                if (value 
                    && TaskItem.Status == OlTaskStatus.olTaskComplete)
                    return;

                base.UnRead = value;

            }
        }

        /// <summary>
        /// Maps Outlook field names to adapter property names. For example, a "Subject" change also
        /// notifies Name, and "TotalWork" also notifies EstimatedHours. Names not listed are
        /// ignored.
        /// </summary>
        private void BindProperties(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "Subject":
                    NotifyOfPropertyChange(() => Name);
                    break;
                case "Body":
                    NotifyOfPropertyChange(() => Description);
                    break;
                case "PercentComplete":
                    NotifyOfPropertyChange(() => Progress);
                    break;
                case "DateCompleted":
                    NotifyOfPropertyChange(() => ActualCompletionDate);
                    break;
                case "DueDate":
                    NotifyOfPropertyChange(() => EndDate);
                    break;
                case "TotalWork":
                    NotifyOfPropertyChange(() => EstimatedHours);
                    break;
                case "Sensivity":
                    NotifyOfPropertyChange(() => IsPrivate);
                    break;
            }
        }

        #region EntryAdapter

        public override string Name
        {
            get
            {
                return TaskItem.Subject;
            }
            set
            {
                TaskItem.Subject = value;
            }
        }

        /// <summary>
        /// Only olPrivate reads as true, so any other sensitivity reads false. Writing false sets
        /// olNormal, not the earlier value.
        /// </summary>
        public bool IsPrivate
        {
            get
            {
                return TaskItem.Sensitivity == OlSensitivity.olPrivate;
            }
            set
            {
                TaskItem.Sensitivity = value ? OlSensitivity.olPrivate : OlSensitivity.olNormal;
            }
        }

        public string Description
        {
            get
            {
                return TaskItem.Body;
            }
            set
            {
                TaskItem.Body = value;
            }
        }

        /// <summary>
        /// Reading splits ContactNames on "," without trimming, while writing joins with ", ". So
        /// ["A","B"] is written as "A, B" and read back as ["A"," B"]. An empty or null
        /// ContactNames reads as one empty string.
        /// </summary>
        public IList<string> Assignees
        {
            get
            {
                return (TaskItem.ContactNames ?? string.Empty).Split(',');
            }
            set
            {
                // A null list becomes an empty string. The same text goes to ContactNames and to
                // the product's assignee user field, with addToFolder set.
                var assignee = string.Join(", ", value ?? new string[0]);
                TaskItem.ContactNames = assignee;
                SetUserField(ProductInfo.Current.PropertyTaskAssignee, assignee, addToFolder: true);
            }
        }

        public string CategoryName
        {
            get
            {
                return TaskItem.Categories;
            }
            set
            {
                TaskItem.Categories = value;
            }
        }

        /// <summary>
        /// Nothing happens when the value equals the current percent. Otherwise the status is set
        /// first: 0 gives NotStarted, and any other value, including 100, gives InProgress, so this
        /// never marks the task complete.
        /// </summary>
        public int Progress
        {
            get
            {
                return TaskItem.PercentComplete;
            }
            set
            {
                if (TaskItem.PercentComplete != value)
                {
                    var status = value == 0 ? OlTaskStatus.olTaskNotStarted : OlTaskStatus.olTaskInProgress;
                    if (TaskItem.Status != status)
                        TaskItem.Status = status;

                    // Values above 100 wrap: 101 becomes 0 and 150 becomes 49. Negative values
                    // keep their sign, so -5 stays -5.
                    TaskItem.PercentComplete = value % 101;
                }
            }
        }

        /// <summary>
        /// Writes only take effect while Status is olTaskComplete. Set TaskStatusCompleted to true
        /// before setting this, or the date is dropped.
        /// </summary>
        public DateTime? ActualCompletionDate
        {
            get
            {
                return TaskItem.DateCompleted.WrapOutlookDateTime();
            }

            set
            {
                if (TaskItem.Status == OlTaskStatus.olTaskComplete)
                    TaskItem.DateCompleted = value.ToOutlookDateTime();

            }
        }

        public DateTime? StartDate
        {
            get
            {
                return TaskItem.StartDate.WrapOutlookDateTime();
            }
            set
            {
                TaskItem.StartDate = value.ToOutlookDateTime();
            }
        }

        /// <summary>
        /// The getter reads the product's nullable due-date user field, not TaskItem.DueDate. After
        /// a null is written it reads null even though DueDate holds a placeholder.
        /// </summary>
        public DateTime? EndDate
        {
            get
            {
                return GetDateTimeUserField(ProductInfo.Current.PropertyNullableDueDateName);
            }

            set
            {
                // If the item has a start date, a null end date is written to DueDate as the last
                // date of the year three years from today; a non-null value is written as is.
                // Without a start date, the value goes through ToOutlookDateTime.
                var startDate = TaskItem.StartDate.WrapOutlookDateTime();
                TaskItem.DueDate = startDate.HasValue ? value ?? DateTimeUtility.GetLastDateOfYear(DateTime.Today.AddYears(3)) : value.ToOutlookDateTime();
                // The user field always gets the value as passed, including null, so the getter
                // reports what the caller set.
                SetDateTimeUserField(ProductInfo.Current.PropertyNullableDueDateName, value, true, true);

            }
        }

        /// <summary>
        /// Null is stored as -1 in the decimal user field, so the getter returns -1 for it, never
        /// null. TotalWork gets the hours as whole minutes: 1.5 becomes 90, and null becomes 0.
        /// </summary>
        public decimal? EstimatedHours
        {
            get
            {
                return _estimatedHoursProperty.Value;
            }
            set
            {
                _estimatedHoursProperty.Value = value ?? -1;
                var minutes = value * 60 ?? 0;
                // ReSharper disable once PossibleLossOfFraction
                TaskItem.TotalWork = Math.Abs((int)(minutes > int.MaxValue ? int.MaxValue : minutes));
            }
        }

        /// <summary>
        /// Same storage as EstimatedHours: null becomes -1 and ActualWork gets minutes.
        /// </summary>
        public decimal? ActualHours
        {
            get
            {
                return _actualHoursProperty.Value;
            }
            set
            {
                _actualHoursProperty.Value = value ?? -1;
                var minutes = value * 60 ?? 0;
                // ReSharper disable once PossibleLossOfFraction
                TaskItem.ActualWork = (int)(minutes > int.MaxValue ? int.MaxValue : minutes);
            }
        }

        /// <summary>
        /// The getter reads TaskItem.Complete. Writing false does nothing, so it cannot reopen a
        /// task.
        /// </summary>
        public bool TaskStatusCompleted
        {
            get
            {
                return TaskItem.Complete;
            }
            set
            {
                if (value)
                    TaskItem.Status = OlTaskStatus.olTaskComplete;
            }
        }

        /// <summary>
        /// Writing false does nothing and leaves the current status in place.
        /// </summary>
        public bool TaskStatusDeferred
        {
            get
            {
                return TaskItem.Status == OlTaskStatus.olTaskDeferred;
            }
            set
            {
                if (value)
                    TaskItem.Status = OlTaskStatus.olTaskDeferred;
            }
        }

        /// <summary>
        /// A lazy iterator over the COM collection, which is 1-based, so i runs from 1 to Count.
        /// The collection is re-read on each step, and each enumeration creates new
        /// RecipientAdapter wrappers.
        /// </summary>
        public IEnumerable<IRecipientAdapter> Recipients
        {
            get
            {
                if (TaskItem.Recipients != null)
                    for (int i = 1; i <= TaskItem.Recipients.Count; i++)
                        yield return new RecipientAdapter(TaskItem.Recipients[i]);
            }
        }

        public IEnumerable<IAttachmentAdapter> Attachments
        {
            get
            {
                if (TaskItem.Attachments == null)
                    return Enumerable.Empty<IAttachmentAdapter>();

                try
                {
                    // ToList forces enumeration inside the try, so COM errors raised during
                    // iteration are logged here. Null entries are skipped.
                    return
                        TaskItem.Attachments.Cast<Attachment>()
                            .Where(p => p != null)
                            .Select(p => new AttachmentAdapter(p))
                            .ToList();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                    // A bare throw rethrows with the original stack trace after logging.
                    throw;
                }
            }
        }

        #endregion EntryAdapter

        #region TaskAdapter

        /// <summary>
        /// A missing or null stored ID reads as 0.
        /// </summary>
        public int TaskId
        {
            get
            {
                return _taskIdProperty.Value.GetValueOrDefault();
            }
            set
            {
                _taskIdProperty.Value = value;
            }
        }

        public int ProjectId
        {
            get
            {
                return _projectIdProperty.Value.GetValueOrDefault();
            }
            set
            {
                _projectIdProperty.Value = value;
            }
        }

        public string ProjectName
        {
            get
            {
                return _projectNameProperty.Value;
            }
            set
            {
                _projectNameProperty.Value = value;
            }
        }

        /// <summary>
        /// A null, empty or whitespace name is ignored, so this setter cannot clear the stored
        /// status name.
        /// </summary>
        public string TaskStatusName
        {
            get
            {
                return _taskStatusNameProperty.Value;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    return;

                _taskStatusNameProperty.Value = value;
            }
        }

        public int TaskStatusId
        {
            get
            {
                return _taskStatusIdProperty.Value.GetValueOrDefault();
            }
            set
            {
                _taskStatusIdProperty.Value = value;
            }
        }

        /// <summary>
        /// Sets Outlook Importance from the name before storing the name itself. Names not
        /// recognised by GetImportance give normal importance.
        /// </summary>
        public string PriorityName
        {
            get
            {
                return _priorityNameProperty.Value;
            }
            set
            {
                var importance = GetImportance(value);
                TaskItem.Importance = importance;
                _priorityNameProperty.Value = value;
            }
        }

        /// <summary>
        /// Case-insensitive invariant match: immediate, urgent and high give High; medium and
        /// normal give Normal; low gives Low. Null or any other text gives Normal, because
        /// string.Compare against a null string is never 0.
        /// </summary>
        public static OlImportance GetImportance(string priorityName)
        {
            if (string.Compare(priorityName, "immediate", StringComparison.InvariantCultureIgnoreCase) == 0)
                return OlImportance.olImportanceHigh;

            if (string.Compare(priorityName, "urgent", StringComparison.InvariantCultureIgnoreCase) == 0)
                return OlImportance.olImportanceHigh;

            if (string.Compare(priorityName, "high", StringComparison.InvariantCultureIgnoreCase) == 0)
                return OlImportance.olImportanceHigh;

            if (string.Compare(priorityName, "medium", StringComparison.InvariantCultureIgnoreCase) == 0)
                return OlImportance.olImportanceNormal;

            if (string.Compare(priorityName, "normal", StringComparison.InvariantCultureIgnoreCase) == 0)
                return OlImportance.olImportanceNormal;

            if (string.Compare(priorityName, "low", StringComparison.InvariantCultureIgnoreCase) == 0)
                return OlImportance.olImportanceLow;

            return OlImportance.olImportanceNormal;
        }

        public int PriorityId
        {
            get
            {
                return _priorityIdProperty.Value.GetValueOrDefault();
            }
            set
            {
                _priorityIdProperty.Value = value;
            }
        }

        public int TaskTypeId
        {
            get
            {
                return _taskTypeIdProperty.Value.GetValueOrDefault();
            }
            set
            {
                _taskTypeIdProperty.Value = value;
            }
        }

        public string TaskTypeName
        {
            get
            {
                return _taskTypeNameProperty.Value;
            }
            set
            {
                _taskTypeNameProperty.Value = value;
            }
        }

        /// <summary>
        /// Stored as text. An empty or null stored value reads as null; otherwise the text is
        /// converted with ToId, and the setter writes it back with ToStringId.
        /// </summary>
        public int? ParentId
        {
            get
            {
                return (_parentIdProperty.Value.IsNullOrEmpty()) ? null : (int?)_parentIdProperty.Value.ToId();
            }
            set
            {
                _parentIdProperty.Value = value.ToStringId();
            }
        }

        public string ParentName
        {
            get
            {
                return _parentNameProperty.Value;
            }
            set
            {
                _parentNameProperty.Value = value;
            }
        }

        public string CreatorName
        {
            get
            {
                return _creatorNameProperty.Value;
            }
            set
            {
                _creatorNameProperty.Value = value;
            }
        }

        /// <summary>
        /// Like the other hour fields, null is stored and read back as -1.
        /// </summary>
        public decimal? HoursLeft
        {
            get
            {
                return _hoursLeftProperty.Value;
            }
            set
            {
                _hoursLeftProperty.Value = value ?? -1;
            }
        }

        /// <summary>
        /// Null is stored as -1 here as well.
        /// </summary>
        public decimal? ChildsEstimatedHours
        {
            get
            {
                return _taskChildsEstimatedHoursProperty.Value;
            }
            set
            {
                _taskChildsEstimatedHoursProperty.Value = value ?? -1;
            }
        }

        public string TaskVersionName
        {
            get
            {
                return _taskVersionNameProperty.Value;
            }
            set
            {
                _taskVersionNameProperty.Value = value;
            }
        }

        public bool? TaskBilled
        {
            get
            {
                return _taskBilledProperty.Value;
            }
            set
            {
                _taskBilledProperty.Value = value;
            }
        }

        public bool IsMilestone
        {
            get
            {
                return _isMilestoneProperty.Value;
            }
            set
            {
                _isMilestoneProperty.Value = value;
            }
        }

        public string TaskKey
        {
            get
            {
                return _taskKeyProperty.Value;
            }
            set
            {
                _taskKeyProperty.Value = value;
            }
        }

        public string UniqueID
        {
            get
            {
                return _uniqueIDProperty.Value;
            }
            set
            {
                _uniqueIDProperty.Value = value;
            }
        }

        public string ConvertedFromEntryID
        {
            get
            {
                return _convertedFromEntryIDProperty.Value;
            }
            set
            {
                _convertedFromEntryIDProperty.Value = value;
            }
        }

        /// <summary>
        /// Reading adds the stored seconds back to the stored date.
        /// </summary>
        public DateTime LastModificationDate
        {
            get
            {
                return _lastModificationDateProperty.Value.AddSeconds(_lastModificationDatePropertySeconds.Value);
            }
            set
            {
                // For 10:15:42 the date field gets 10:15:00 and the seconds field 42. Only whole
                // seconds are removed, so any milliseconds stay in the date part.
                _lastModificationDateProperty.Value = value.AddSeconds(-value.Second);
                _lastModificationDatePropertySeconds.Value = value.Second;
            }
        }

        /// <summary>
        /// Returns an empty string while the item has no EntryID. After the first lookup the path
        /// is cached, and nothing in this class clears the cache.
        /// </summary>
        public string FolderPath
        {
            get
            {
                if (string.IsNullOrEmpty(TaskItem.EntryID))
                    return string.Empty;

                if (string.IsNullOrEmpty(_folderPath))
                {
                    var folder = (MAPIFolder)TaskItem.Parent;
                    _folderPath = folder.FolderPath;
                    // The parent folder COM object is released right after its path is read, so it
                    // does not stay referenced by this adapter.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(folder)) System.Runtime.InteropServices.Marshal.ReleaseComObject(folder);
                }

                return _folderPath;
            }
        }

        /// <summary>
        /// Stamps the current time as the modification date while the scope from
        /// Global.SuppressFor(TaskId) is open. The using block closes that scope even if the write
        /// throws.
        /// </summary>
        public void ForceChanged()
        {
            using (Global.SuppressFor(TaskId))
            {
                LastModificationDate = DateTime.Now;
            }
        }

        #endregion TaskAdapter

        #region IEntryAdapter

        /// <summary>
        /// The generic entity Id maps directly to TaskId, so reads of an item without an ID give 0.
        /// </summary>
        public override int Id
        {
            get
            {
                return TaskId;
            }
            set
            {
                TaskId = value;
            }
        }

        /// <summary>
        /// Shows the subject and ID, for example 'Fix login' (ID:42), using the current culture.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "'{0}' (ID:{1})", Name, Id);
        }

        /// <summary>
        /// Wrappers are disposed first while the shared UserProperties collection is still held.
        /// Then the handler is removed, and the collection is released and set to null before the
        /// base disposes the item.
        /// </summary>
        public override void Dispose()
        {
            _taskIdProperty.Dispose();
            _projectIdProperty.Dispose();
            _projectNameProperty.Dispose();
            _taskStatusNameProperty.Dispose();
            _taskStatusIdProperty.Dispose();
            _priorityNameProperty.Dispose();
            _priorityIdProperty.Dispose();
            _taskTypeIdProperty.Dispose();
            _taskTypeNameProperty.Dispose();
            _parentIdProperty.Dispose();
            _parentNameProperty.Dispose();
            _hoursLeftProperty.Dispose();
            _actualHoursProperty.Dispose();
            _estimatedHoursProperty.Dispose();
            _taskChildsEstimatedHoursProperty.Dispose();
            _creatorNameProperty.Dispose();
            _taskVersionNameProperty.Dispose();
            _taskBilledProperty.Dispose();
            _isMilestoneProperty.Dispose();
            _taskKeyProperty.Dispose();
            _uniqueIDProperty.Dispose();
            _convertedFromEntryIDProperty.Dispose();
            _lastModificationDateProperty.Dispose();
            _lastModificationDatePropertySeconds.Dispose();

            PropertyChanged -= BindProperties;
            if (System.Runtime.InteropServices.Marshal.IsComObject(_userProperties)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_userProperties);
            _userProperties = null;
            base.Dispose();
        }
        #endregion
    }
}
