/*
 * Backs a task details panel that creates or edits one Activity. It loads the task and its option
 * lists through Ui, mirrors the task's fields into bindable properties, and pushes user edits back
 * into the Activity through IfChanged handlers, most of which skip while IsDataBinding is true.
 * Child tabs arrive through the constructor, are ordered by TabOrder and conducted with the panel,
 * and receive the task id, project id, metadata and ActivityDetails once the task is loaded.
 * OnInitialize must run after ActivityLookUp, ProjectLookUp, DescriptionViewModel and
 * TaskHistoryViewModel are assigned; binding then runs OnModelBind, OnModelBindAsync and
 * OnModelBinded, and change tracking is attached only at the end of the async bind. Saving copies
 * panel fields into Task, then creates or updates the activity and submits every tab with the
 * saved id; the panel also reacts to aggregator task events, accepts dropped files, mail and text,
 * and builds the HTML header used for dropped mail bodies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Evtalix.EasyProjects.Ui.LookUps;
using Evtalix.EasyProjects.Ui.Settings;
using Evtalix.EasyProjects.Ui.ViewModels.Rows;
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Core;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Code;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Model;
using Evtalix.Resrces;
using Evtalix.Services;
using Evtalix.Services.Events;
using Evtalix.Services.Ui.Events;
using Evtalix.Services.Ui.ViewModels;
using Evtalix.Services.Ui.ViewModels.TaskView;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using NLog;
using IMessageService = Caliburn.Micro.Extras.IMessageService;
using TaskStatus = Evtalix.Model.TaskStatus;
using Task = System.Threading.Tasks.Task;
using Activity = Evtalix.Model.Activity;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public class TaskDetailsViewModel : UiViewModelBase, IHandle<TaskNotifyEventBase>, INotifyPanel
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used only by Open, which passes a product link straight through to this service.
        /// </summary>
        private readonly IWebBrowserService _webBrowserService;

        private readonly ISoftwareService _softwareService;

        private readonly IMessageService _messageService;

        private readonly ISettingsProvider _settingsProvider;

        /// <summary>
        /// Taken from the software service in the DI constructor rather than injected directly;
        /// OnModelBind reads its License whenever the panel is enabled.
        /// </summary>
        private readonly ILicenseService _licenseService;

        /// <summary>
        /// Shows the confirmation dialog offered after a save moves an existing task into a
        /// completed status.
        /// </summary>
        private readonly IWindowManager _windowManager;

        private bool _isPreviewMode;

        private bool _isCompactView;

        /// <summary>
        /// The Activity being edited. Panel properties mirror its fields, and replacing it rebuilds
        /// the task subscriptions in AttachToDataChangedForTask.
        /// </summary>
        private Activity _task;

        /// <summary>
        /// Values copied into a new task during OnModelBindAsync; OnModelBinded clears it, so a
        /// later refresh starts from the server default alone.
        /// </summary>
        private ActivityTemplate _templateTask;

        
        private TypeOfRichText _typeOfRichText;

        private bool _showChecklists;

        private bool _showCustomFields;

        /// <summary>
        /// Loaded from settings; when set, a new task gets the current user added as a pending
        /// watcher.
        /// </summary>
        private bool _includeCreatorInWatchers;

        /// <summary>
        /// Loaded from settings; when set, a save that completes an existing task offers to save
        /// attachments and export the details as PDF.
        /// </summary>
        private bool _saveAllWhenTaskClosed;

        /// <summary>
        /// Tabs ordered by TabOrder; in compact view TaskHistoryViewModel is inserted at index 0
        /// during OnInitialize.
        /// </summary>
        private BindableCollection<ITaskDetailsTabViewModel> _tabs;

        private NotificationsViewModel _notificationsViewModel;

        private RichTextDescriptionViewModel _descriptionViewModel;

        private TaskHistoryViewModel _taskHistoryViewModel;

        /// <summary>
        /// Lookup for the parent activity, scoped to the task's project and refreshed when the
        /// project changes.
        /// </summary>
        private ActivityLookUp _activityLookUp;

        private ProjectLookUp _projectLookUp;

        

        private ICommand _editDescriptionCommand;

        private ICommand _addNoteCommand;

        private ICommand _billingSettingsCommand;
        
        private ICommand _attachCommand;

        private ICommand _watchCommand;

        private ICommand _unWatchCommand;

        private ICommand _doneCommand;

        private ICommand _unDoneCommand;

        private ICommand _dragEnterCommand;

        private ICommand _dragOverCommand;

        private ICommand _dragLeaveCommand;

        private ICommand _dropCommand;

        private ICommand _copyNameCommand;

        private string _name;

        private string _taskType;

        /// <summary>
        /// Mirrored from the watchers tab's IamWatcher and drives which of the watch and unwatch
        /// buttons is visible.
        /// </summary>
        private bool _iamWatcher;

        /// <summary>
        /// Mirrored from the members tab; together with _iamDone it decides which done button is
        /// visible.
        /// </summary>
        private bool _iamAssigned;

        private bool _iamDone;

        private int? _billingType;

        private decimal? _billingAmount;

        private decimal? _budget;

        private bool? _billed;

        private DateTime? _endDate;

        private DateTime? _startDate;

        private bool _isPrivate;

        private decimal? _estimatedHours;

        private int _progress;

        /// <summary>
        /// Mirrors Task.IsMilestone; its handler in OnInitialize writes back to Task even during
        /// binding.
        /// </summary>
        private bool _isCheckedChangeMilestone;

        private Priority _selectedPriority;

        /// <summary>
        /// Answer from the reopen prompt in BindMembersAndParentTasks, acted on in
        /// OnSubmitModelAsync.
        /// </summary>
        private bool _reOpenClosedProject;

        private TaskStatus _selectedTaskStatus;

        private TaskType _selectedTaskType;

        /// <summary>
        /// Status chosen when progress drops below 100 from a completed status; loaded per task
        /// type and workflow in LoadTaskTypeRelated.
        /// </summary>
        private TaskStatus _defaultTaskStatus;

        /// <summary>
        /// Status chosen when progress reaches 100; loaded together with _defaultTaskStatus.
        /// </summary>
        private TaskStatus _closedTaskStatus;

        /// <summary>
        /// Server envelope around Task: it holds the option lists read during binding and carries
        /// notes, attachments and watchers when saving.
        /// </summary>
        private ActivityDetails _activityDetails;

        private IList<TaskType> _taskTypes;

        private IList<Category> _taskCategories;

        private IList<Priority> _priorities;

        private IList<TaskStatus> _taskStatuses;

        private IList<User> _users;

        private ITaskDetailsTabViewModel _selectedTab;

        /// <summary>
        /// Non-null once change tracking has been attached; AttachToDataChanged uses it as a
        /// run-once guard.
        /// </summary>
        private IDisposable _isDataChanged;

        /// <summary>
        /// Subscriptions on the current Task and ActivityDetails, disposed and rebuilt each time
        /// Task is replaced.
        /// </summary>
        private IDisposable _taskDataChangedSubscription;

        /// <summary>
        /// Per-field subscriptions on Task.CustomFields set up by
        /// AttachToDataChangedForCustomFields.
        /// </summary>
        private IDisposable _customFieldsDataChangedSubscription;

        /// <summary>
        /// Design-time constructor filling sample values for the designer; services stay null.
        /// </summary>
        public TaskDetailsViewModel() : this(true)
        {
            Name = "Development";
            Task = new Activity
            {
                Id = "1",
                Name = "Name",
                IsPrivate = true,
                PriorityName = "High",
                TaskStatusName = "Open",
                StartDate = DateTime.Now.AddMonths(-1),
                EndDate = DateTime.Now.AddDays(7),
                Progress = 77,
                Description = "<br/><b>bold</b>normal"
            };
            TaskStatuses = new[]
            {
                new TaskStatus
                {
                    Id = "1",
                    Name = "Open"
                },
                new TaskStatus
                {
                    Id = "2",
                    Name = "Closed"
                }
            }.ToList();
            Priorities = new[]
            {
                new Priority
                {
                    Id = "1",
                    Name = "Low"
                },
                new Priority
                {
                    Id = "2",
                    Name = "High"
                }
            }.ToList();
            NotificationsViewModel = new NotificationsViewModel();
            // Design tabs are built with a null dependency; the Tabs setter is private, so only
            // the constructors assign it.
            Tabs = new BindableCollection<ITaskDetailsTabViewModel>
            {
                new MembersGridViewModel(null),
                new AdditionalFieldsViewModel()
            };
        }

        private string _displayName = "Task Details";
        public override string DisplayName
        {
            get => _displayName;
            set
            {
                // Ordinal comparison, so a title differing only in letter case still counts as a
                // change and raises the notification.
                if (string.Equals(_displayName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _displayName = value;
                OnPropertyChanged(() => DisplayName);
            }
        }

        public bool IsPreviewMode
        {
            get => _isPreviewMode;
            set
            {
                if (_isPreviewMode == value)
                {
                    return;
                }
                _isPreviewMode = value;
                // Description placement depends on preview mode, so its flag is raised too.
                OnPropertyChanged(() => IsDisplayDescriptionIntab);
                OnPropertyChanged(() => IsPreviewMode);
            }
        }

        public bool IsCompactView
        {
            get => _isCompactView;
            set
            {
                if (_isCompactView == value)
                {
                    return;
                }
                _isCompactView = value;
                OnPropertyChanged(() => IsCompactView);
            }
        }

        private bool _displayTabs = true;

        public bool IsTabsVisible
        {
            get => _displayTabs;
            set
            {
                if (_displayTabs == value)
                {
                    return;
                }
                _displayTabs = value;
                OnPropertyChanged(() => IsTabsVisible);
            }
        }

        public bool IsProjectEditable
        {
            // A new task can always pick its project; an existing one needs the metadata
            // permission, and with Ui null only a new task qualifies. IsParentEditable follows the
            // same pattern with the parent flag.
            get => IsNew || (Ui != null && Ui.Metadata.ProjectCanChangeOnTaskDetails);
        }

        public bool IsParentEditable
        {
            get => IsNew || (Ui != null && Ui.Metadata.ParentCanChangeOnTaskDetails);
        }

        public virtual bool IsDisplayDescriptionIntab
        {
            // Virtual, so a derived panel may override it; here the description sits in a tab only
            // outside preview mode.
            get => !IsPreviewMode;
        }

        public Activity Task
        {
            get => _task;
            set
            {
                if (Equals(_task, value))
                {
                    return;
                }
                // Every flag that reads IsNew or Task is raised here, because they are computed
                // with no backing field. For example, after OnSubmitModelAsync swaps in the
                // created activity, IsNew turns false and the time log, progress, date and done
                // flags are re-evaluated.
                _task = value;
                OnPropertyChanged(() => IsNew);
                OnPropertyChanged(() => IsProjectEditable);
                OnPropertyChanged(() => IsParentEditable);
                OnPropertyChanged(() => ShowTimeLogs);
                OnPropertyChanged(() => ShowProgress);
                OnPropertyChanged(() => ShowDate);
                OnPropertyChanged(() => IamDoneVisible);
                OnPropertyChanged(() => IamNotDoneVisible);
                OnPropertyChanged(() => Task);
            }
        }

        public ActivityTemplate TemplateTask
        {
            get => _templateTask;
            set
            {
                if (Equals(_templateTask, value))
                {
                    return;
                }
                _templateTask = value;
                OnPropertyChanged(() => TemplateTask);
            }
        }

        
        public TypeOfRichText TypeOfRichText
        {
            get => _typeOfRichText;
            set
            {
                if (_typeOfRichText == value)
                {
                    return;
                }

                _typeOfRichText = value;
                OnPropertyChanged(() => TypeOfRichText);
            }
        }

        public bool ShowTimeLogs
        {
            // All five conditions must hold; ActivityDetails is null until the async bind loads
            // it, so time logs stay hidden until then, and the ActivityDetails setter raises this
            // flag again.
            get => !IsNew && Ui != null && Ui.Metadata.TimeLogsIsSupported && ActivityDetails != null &&
                   ActivityDetails.HasTimeTracking;
        }

        public bool ShowChecklists
        {
            get => _showChecklists;
            set
            {
                if (_showChecklists == value)
                {
                    return;
                }
                _showChecklists = value;
                OnPropertyChanged(() => ShowChecklists);
            }
        }

        public bool ShowCustomFields
        {
            get => _showCustomFields;
            set
            {
                if (_showCustomFields == value)
                {
                    return;
                }
                _showCustomFields = value;
                OnPropertyChanged(() => ShowCustomFields);
            }
        }

        public bool ShowProgress
        {
            // Progress appears only for saved tasks and only when the IsEp or IsRedmine product
            // flag is set; ShowDate is the reverse case, shown for every new task and for saved
            // ones only under the IsJira flag.
            get => (!IsNew) && (ProductInfo.Current.IsEp || ProductInfo.Current.IsRedmine);
        }

        public bool ShowDate
        {
            get => IsNew || ProductInfo.Current.IsJira;
        }

        public bool IncludeCreatorInWatchers
        {
            get => _includeCreatorInWatchers;
            set
            {
                if (_includeCreatorInWatchers == value)
                {
                    return;
                }
                _includeCreatorInWatchers = value;
                OnPropertyChanged(() => IncludeCreatorInWatchers);
            }
        }

        public bool SaveAllWhenTaskClosed
        {
            get => _saveAllWhenTaskClosed;
            set
            {
                if (_saveAllWhenTaskClosed == value)
                {
                    return;
                }
                _saveAllWhenTaskClosed = value;
                OnPropertyChanged(() => SaveAllWhenTaskClosed);
            }
        }

        public BindableCollection<ITaskDetailsTabViewModel> Tabs
        {
            get => _tabs;
            private set
            {
                if (Equals(Tabs, value))
                {
                    return;
                }
                _tabs = value;
                OnPropertyChanged(() => Tabs);
            }
        }

        public NotificationsViewModel NotificationsViewModel
        {
            get => _notificationsViewModel;
            set
            {
                if (Equals(_notificationsViewModel, value))
                {
                    return;
                }
                _notificationsViewModel = value;
                OnPropertyChanged(() => NotificationsViewModel);
            }
        }

        public RichTextDescriptionViewModel DescriptionViewModel
        {
            get => _descriptionViewModel;
            set
            {
                if (Equals(_descriptionViewModel, value))
                {
                    return;
                }
                _descriptionViewModel = value;
                OnPropertyChanged(() => DescriptionViewModel);
            }
        }

        public TaskHistoryViewModel TaskHistoryViewModel
        {
            get => _taskHistoryViewModel;
            set
            {
                if (Equals(_taskHistoryViewModel, value))
                {
                    return;
                }
                _taskHistoryViewModel = value;
                OnPropertyChanged(() => TaskHistoryViewModel);
            }
        }

        public ActivityLookUp ActivityLookUp
        {
            get => _activityLookUp;
            set
            {
                if (Equals(ActivityLookUp, value))
                {
                    return;
                }
                _activityLookUp = value;
                OnPropertyChanged(() => ActivityLookUp);
            }
        }

        public ProjectLookUp ProjectLookUp
        {
            get => _projectLookUp;
            set
            {
                if (Equals(_projectLookUp, value))
                {
                    return;
                }
                _projectLookUp = value;
                OnPropertyChanged(() => ProjectLookUp);
            }
        }

        

        public ICommand EditDescriptionCommand
        {
            get => _editDescriptionCommand;
            set
            {
                if (Equals(_editDescriptionCommand, value))
                {
                    return;
                }
                _editDescriptionCommand = value;
                OnPropertyChanged(() => EditDescriptionCommand);
            }
        }

        public ICommand AddNoteCommand
        {
            get => _addNoteCommand;
            set
            {
                if (Equals(_addNoteCommand, value))
                {
                    return;
                }
                _addNoteCommand = value;
                OnPropertyChanged(() => AddNoteCommand);
            }
        }

        public ICommand BillingSettingsCommand
        {
            get => _billingSettingsCommand;
            set
            {
                if (Equals(_billingSettingsCommand, value))
                {
                    return;
                }
                _billingSettingsCommand = value;
                OnPropertyChanged(() => BillingSettingsCommand);
            }
        }
        
        public ICommand AttachCommand
        {
            get => _attachCommand;
            set
            {
                if (Equals(_attachCommand, value))
                {
                    return;
                }
                _attachCommand = value;
                OnPropertyChanged(() => AttachCommand);
            }
        }

        public ICommand WatchCommand
        {
            get => _watchCommand;
            set
            {
                if (Equals(_watchCommand, value))
                {
                    return;
                }
                _watchCommand = value;
                OnPropertyChanged(() => WatchCommand);
            }
        }

        public ICommand UnWatchCommand
        {
            get => _unWatchCommand;
            set
            {
                if (Equals(_unWatchCommand, value))
                {
                    return;
                }
                _unWatchCommand = value;
                OnPropertyChanged(() => UnWatchCommand);
            }
        }

        public ICommand DoneCommand
        {
            get => _doneCommand;
            set
            {
                if (Equals(_doneCommand, value))
                {
                    return;
                }
                _doneCommand = value;
                OnPropertyChanged(() => DoneCommand);
            }
        }

        public ICommand UnDoneCommand
        {
            get => _unDoneCommand;
            set
            {
                if (Equals(_unDoneCommand, value))
                {
                    return;
                }
                _unDoneCommand = value;
                OnPropertyChanged(() => UnDoneCommand);
            }
        }

        public ICommand DragEnterCommand
        {
            get => _dragEnterCommand;
            set
            {
                if (Equals(_dragEnterCommand, value))
                {
                    return;
                }
                _dragEnterCommand = value;
                OnPropertyChanged(() => DragEnterCommand);
            }
        }

        public ICommand DragOverCommand
        {
            get => _dragOverCommand;
            set
            {
                if (Equals(_dragOverCommand, value))
                {
                    return;
                }
                _dragOverCommand = value;
                OnPropertyChanged(() => DragOverCommand);
            }
        }

        public ICommand DragLeaveCommand
        {
            get => _dragLeaveCommand;
            set
            {
                if (Equals(_dragLeaveCommand, value))
                {
                    return;
                }
                _dragLeaveCommand = value;
                OnPropertyChanged(() => DragLeaveCommand);
            }
        }
        public ICommand DropCommand
        {
            get => _dropCommand;
            set
            {
                if (Equals(_dropCommand, value))
                {
                    return;
                }
                _dropCommand = value;
                OnPropertyChanged(() => DropCommand);
            }
        }

        public ICommand CopyNameCommand
        {
            get => _copyNameCommand;
            set
            {
                if (Equals(_copyNameCommand, value))
                {
                    return;
                }
                _copyNameCommand = value;
                OnPropertyChanged(() => CopyNameCommand);
            }
        }

        public bool IamWatcher
        {
            get => _iamWatcher;
            set
            {
                if (_iamWatcher == value)
                {
                    return;
                }
                _iamWatcher = value;
                OnPropertyChanged(() => IamWatcherVisible);
                OnPropertyChanged(() => IamNotWatcherVisible);
                OnPropertyChanged(() => IamWatcher);
            }
        }

        public bool IamWatcherVisible
        {
            // Both watcher flags are false unless the IsRedmine product flag is set; when it is,
            // exactly one of them is true, which picks the button shown.
            get => ProductInfo.Current.IsRedmine && IamWatcher;
        }

        public bool IamNotWatcherVisible
        {
            get => ProductInfo.Current.IsRedmine && !IamWatcher;
        }

        public bool IamAssigneed
        {
            get => _iamAssigned;
            set
            {
                if (_iamAssigned == value)
                {
                    return;
                }
                _iamAssigned = value;
                OnPropertyChanged(() => IamDoneVisible);
                OnPropertyChanged(() => IamNotDoneVisible);
                OnPropertyChanged(() => IamAssigneed);
            }
        }

        public bool IamDone
        {
            get => _iamDone;
            set
            {
                if (_iamDone == value)
                {
                    return;
                }
                _iamDone = value;
                OnPropertyChanged(() => IamDoneVisible);
                OnPropertyChanged(() => IamNotDoneVisible);
                OnPropertyChanged(() => IamDone);

            }
        }

        public bool IamDoneVisible
        {
            // Both done flags need the IsEp product flag, an assigned user and a saved task;
            // IamDone then picks which one is true. Example: assigned, saved and IamDone false
            // gives IamNotDoneVisible true and IamDoneVisible false.
            get => ProductInfo.Current.IsEp && IamAssigneed && (!IsNew) && IamDone;
        }

        public bool IamNotDoneVisible
        {
            get => ProductInfo.Current.IsEp && IamAssigneed && (!IsNew) && !IamDone;
        }

        public bool IsMilestoneVisible
        {
            get => ProductInfo.Current.IsEp;
        }

        public bool ShowCustomFieldsInfoLink
        {
            get => ProductInfo.Current.IsRedmine;
        }

        public bool IsCheckedChangeMilestone
        {
            get => _isCheckedChangeMilestone;
            set
            {
                if (_isCheckedChangeMilestone == value)
                {
                    return;
                }
                _isCheckedChangeMilestone = value;
                OnPropertyChanged(() => IsCheckedChangeMilestone);
            }
        }
        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    // Writes the name straight into Task as well, so the name reaches Task even
                    // during binding, unlike the other fields.
                    return;
                }
                _name = value;
                OnPropertyChanged(() => Name);
                // With Task null only the panel property changes; outside binding the Name handler
                // added in OnInitialize writes the same value into Task again.
                if (Task != null)
                {
                    Task.Name = value;
                }
            }
        }

        public string TaskType
        {
            get => _taskType;
            set
            {
                if (string.Equals(_taskType, value, StringComparison.Ordinal))
                {
                    return;
                }
                _taskType = value;
                OnPropertyChanged(() => TaskType);
            }
        }

        public int? BillingType
        {
            get => _billingType;
            set
            {
                // Nullable.Equals treats two nulls as equal and a null against a value as
                // different, so clearing 5 to null raises the change. The other nullable setters
                // below behave the same way.
                if (Nullable.Equals(BillingType, value))
                {
                    return;
                }
                _billingType = value;
                OnPropertyChanged(() => BillingType);
            }
        }

        public decimal? BillingAmount
        {
            get => _billingAmount;
            set
            {
                if (Nullable.Equals(BillingAmount, value))
                {
                    return;
                }
                _billingAmount = value;
                OnPropertyChanged(() => BillingAmount);
            }
        }

        public decimal? Budget
        {
            get => _budget;
            set
            {
                if (Nullable.Equals(Budget, value))
                {
                    return;
                }
                _budget = value;
                OnPropertyChanged(() => Budget);
            }
        }

        public bool? Billed
        {
            get => _billed;
            set
            {
                if (Nullable.Equals(Billed, value))
                {
                    return;
                }
                _billed = value;
                OnPropertyChanged(() => Billed);
            }
        }

        public DateTime? EndDate
        {
            get => _endDate;
            set
            {
                if (Nullable.Equals(_endDate, value))
                {
                    return;
                }
                _endDate = value;
                OnPropertyChanged(() => EndDate);
            }
        }

        public DateTime? StartDate
        {
            get => _startDate;
            set
            {
                if (Nullable.Equals(StartDate, value))
                {
                    return;
                }
                _startDate = value;
                OnPropertyChanged(() => StartDate);
            }
        }

        public bool IsPrivate
        {
            get => _isPrivate;
            set
            {
                if (_isPrivate == value)
                {
                    return;
                }
                _isPrivate = value;
                OnPropertyChanged(() => IsPrivate);
            }
        }

        public decimal? EstimatedHours
        {
            get => _estimatedHours;
            set
            {
                // Outside binding Task must already be set here, because the HoursLeft check below
                // reads it without a null test.
                if (Nullable.Equals(EstimatedHours, value))
                {
                    return;
                }

                // Hours left follows the estimate while the user edits, but only when it was
                // unset, zero, or still equal to the old estimate, so a hand-entered remainder is
                // kept. Example: estimate 8 and hours left 8, new estimate 10 sets hours left to
                // 10; hours left 3 stays 3.
                if (!IsDataBinding &&
                    (!Task.HoursLeft.HasValue ||
                     Task.HoursLeft == _estimatedHours ||
                     Task.HoursLeft == default(decimal)))
                {
                    Task.HoursLeft = value;
                }

                // The backing field changes only after the HoursLeft check, since that check
                // compares against the previous estimate.
                _estimatedHours = value;
                OnPropertyChanged(() => EstimatedHours);
            }
        }

        public int Progress
        {
            get => _progress;
            set
            {
                if (_progress == value)
                {
                    return;
                }
                _progress = value;
                OnPropertyChanged(() => Progress);
            }
        }

        public Priority SelectedPriority
        {
            get => _selectedPriority;
            set
            {
                if (Equals(_selectedPriority, value))
                {
                    return;
                }
                _selectedPriority = value;
                OnPropertyChanged(() => SelectedPriority);
            }
        }

        public bool ReOpenClosedProject
        {
            get => _reOpenClosedProject;
            set
            {
                if (_reOpenClosedProject == value)
                {
                    return;
                }
                _reOpenClosedProject = value;
                OnPropertyChanged(() => ReOpenClosedProject);
            }
        }

        public TaskStatus SelectedTaskStatus
        {
            get => _selectedTaskStatus;
            set
            {
                if (Equals(_selectedTaskStatus, value))
                {
                    return;
                }
                _selectedTaskStatus = value;
                OnPropertyChanged(() => SelectedTaskStatus);
            }
        }

        public TaskType SelectedTaskType
        {
            get => _selectedTaskType;
            set
            {
                if (Equals(_selectedTaskType, value))
                {
                    return;
                }
                _selectedTaskType = value;
                OnPropertyChanged(() => SelectedTaskType);
            }
        }

        public TaskStatus DefaultTaskStatus
        {
            get => _defaultTaskStatus;
            set
            {
                if (Equals(_defaultTaskStatus, value))
                {
                    return;
                }
                _defaultTaskStatus = value;
                OnPropertyChanged(() => DefaultTaskStatus);
            }
        }

        public TaskStatus ClosedTaskStatus
        {
            get => _closedTaskStatus;
            set
            {
                if (Equals(_closedTaskStatus, value))
                {
                    return;
                }
                _closedTaskStatus = value;
                OnPropertyChanged(() => ClosedTaskStatus);
            }
        }

        public ActivityDetails ActivityDetails
        {
            get => _activityDetails;
            set
            {
                if (Equals(_activityDetails, value))
                {
                    return;
                }
                _activityDetails = value;
                // ShowTimeLogs depends on ActivityDetails.HasTimeTracking, so it is raised
                // whenever the details object is replaced.
                OnPropertyChanged(() => ShowTimeLogs);
                OnPropertyChanged(() => ActivityDetails);
            }
        }

        public IList<TaskType> TaskTypes
        {
            get => _taskTypes;
            set
            {
                if (Equals(TaskTypes, value))
                {
                    return;
                }
                _taskTypes = value;
                OnPropertyChanged(() => TaskTypes);
            }
        }

        public IList<Category> TaskCategories
        {
            get => _taskCategories;
            set
            {
                if (Equals(TaskCategories, value))
                {
                    return;
                }
                _taskCategories = value;
                OnPropertyChanged(() => TaskCategories);
            }
        }

        public IList<Priority> Priorities
        {
            get => _priorities;
            set
            {
                if (Equals(Priorities, value))
                {
                    return;
                }
                _priorities = value;
                OnPropertyChanged(() => Priorities);
            }
        }

        public IList<TaskStatus> TaskStatuses
        {
            get => _taskStatuses;
            set
            {
                if (Equals(TaskStatuses, value))
                {
                    return;
                }
                _taskStatuses = value;
                OnPropertyChanged(() => TaskStatuses);
            }
        }

        public IList<User> Users
        {
            get => _users;
            set
            {
                if (Equals(Users, value))
                {
                    return;
                }
                _users = value;
                OnPropertyChanged(() => Users);
            }
        }

        /// <summary>
        /// A panel with no task, or a task with an empty id, counts as new.
        /// </summary>
        public bool IsNew => (Task == null || Task.Id.IsEmptyId());

        /// <summary>
        /// Read from static UI config at each access; this class raises no change notification for
        /// it.
        /// </summary>
        public bool ShowHeader => UiConfig.ShowItemHeader;

        public ITaskDetailsTabViewModel SelectedTab
        {
            get => _selectedTab;
            set
            {
                if (Equals(_selectedTab, value))
                {
                    return;
                }
                _selectedTab = value;
                OnPropertyChanged(() => SelectedTab);
            }
        }

        /// <summary>
        /// Passes assertDesign to the base; the design-time constructor calls this with true before
        /// filling its sample values.
        /// </summary>
        public TaskDetailsViewModel(bool assertDesign) : base(assertDesign)
        {
        }

        public TaskDetailsViewModel(
            IWebBrowserService webBrowserService,
            IWindowManager windowManager,
            ISoftwareService softwareService,
            IMessageService messageService,
            ISettingsProvider settingsProvider,
            IEnumerable<ITaskDetailsTabViewModel> tabs)
        {
            _webBrowserService = webBrowserService;
            // With a null software service the license service stays null as well, while
            // OnModelBind reads _licenseService.License whenever IsEnabled is true.
            _licenseService = softwareService?.LicenseService;
            _softwareService = softwareService;
            _messageService = messageService;
            _settingsProvider = settingsProvider;
            _windowManager = windowManager;

            // Placeholder type label from resources, shown until binding copies the task's own
            // type name.
            TaskType = EpUiResx.TaskView_TaskType_Default;

            // Tabs are shown in TabOrder order; a null tab set leaves Tabs null.
            Tabs = tabs?.OrderBy(x => x.TabOrder).ToBindableList();
        }

        /// <summary>
        /// Expects ActivityLookUp, ProjectLookUp, DescriptionViewModel and TaskHistoryViewModel to
        /// be set before activation; each is dereferenced without a null check.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The four settings are read once per initialization; the shown code reads them
            // nowhere else.
            var settings = _settingsProvider.LoadSettings<UiSettings>("OnInitialize");
            ShowCustomFields = settings.ShowTaskCustomFields;
            SaveAllWhenTaskClosed = settings.SaveAllWhenTaskClosed;
            IncludeCreatorInWatchers = settings.AddCreatorIntoWachers;
            ShowChecklists = settings.ShowTaskChecklists;

            // The lookups and the description editor report to this panel as parent; the
            // description joins Items and is conducted with the panel, so it activates and
            // deactivates along with it.
            ActivityLookUp.Parent = this;
            ProjectLookUp.Parent = this;
            Items.Add(DescriptionViewModel);
            DescriptionViewModel.ConductWith(this);
            DescriptionViewModel.Parent = this;
            // Picks the DescriptionViewModel tab if one exists, otherwise sets SelectedTab to
            // null, then focuses the editor held in the DescriptionViewModel property.
            EditDescriptionCommand = new DelegateCommand(() =>
            {
                var descriptionTab = Tabs.OfType<DescriptionViewModel>().FirstOrDefault();
                SelectedTab = descriptionTab;
                DescriptionViewModel?.SetFocus();
            });
            // Switches to the first AdditionalFieldsViewModel tab; with none, the selection is
            // cleared to null.
            BillingSettingsCommand = new DelegateCommand(() =>
            {
                var descriptionTab = Tabs.OfType<AdditionalFieldsViewModel>().FirstOrDefault();
                SelectedTab = descriptionTab;
            });

            // The second delegate disables the command for a new task. A saved task opens the note
            // editor tab and focuses its text, or falls back to the messages grid when there is no
            // editor tab.
            AddNoteCommand = new DelegateCommand(() =>
                {
                    var editNoteViewModel = Tabs.OfType<EditNoteViewModel>().FirstOrDefault();
                    if (editNoteViewModel != null)
                    {
                        SelectedTab = editNoteViewModel;
                        editNoteViewModel?.RichMessageText?.SetFocus();
                    }
                    else
                    {
                        var messages = Tabs.OfType<MessagesGridViewModel>().FirstOrDefault();
                        SelectedTab = messages;
                    }
                },
                () => !IsNew
            );
            AttachCommand = new DelegateCommand(() =>
                Tabs
                    .OfType<AttachmentsGridViewModel>()
                    .FirstOrDefault()
                    ?.AddAttachment()
            );
            // A missing watchers tab yields an already completed task, so the async command still
            // has something to await and does nothing; UnWatchCommand works the same way.
            WatchCommand = new DelegateAsyncCommand(() =>
                Tabs
                    .OfType<WatchersTabViewModel>()
                    .FirstOrDefault()
                    ?.Watch() ?? System.Threading.Tasks.Task.FromResult(true)
            );
            UnWatchCommand = new DelegateAsyncCommand(() =>
                Tabs
                    .OfType<WatchersTabViewModel>()
                    .FirstOrDefault()
                    ?.Unwatch() ?? System.Threading.Tasks.Task.FromResult(true)
            );
            // Marks the current user done or not done through the members tab; without that tab
            // both commands complete at once with no effect.
            DoneCommand = new DelegateAsyncCommand(() =>
                Tabs.OfType<MembersGridViewModel>().FirstOrDefault()?.SetCurrentUserIsDone() ?? System.Threading.Tasks.Task.FromResult(true)
            );
            UnDoneCommand = new DelegateAsyncCommand(() =>
                Tabs.OfType<MembersGridViewModel>().FirstOrDefault()?.SetCurrentUserIsUnDone() ?? System.Threading.Tasks.Task.FromResult(true)
            );
            // Example: type label Bug, id 42 and name Login fails give "Bug #42: Login fails";
            // with Task null the id part is empty, giving "Bug #: Login fails".
            CopyNameCommand = new DelegateCommand(() =>
                _logger.DoAndHandleAsNonCriticalException(() => Clipboard.SetText($"{TaskType} #{Task?.Id}: {Name}"))
            );

            #region [ Microsoft Outlook Drag and Drop ]

            InitializeDrop();

            #endregion

            // The history view shows the live description, so each description edit and each
            // change of rich text type is pushed into TaskHistoryViewModel as it happens.
            DescriptionViewModel
                .IfChanged(x => x.Description)
                .Do(x => { TaskHistoryViewModel.RichDescription = x.Description; });
            DescriptionViewModel
                .IfChanged(x => x.TypeOfRichText)
                .Do(x => { TaskHistoryViewModel.Type = x.TypeOfRichText; });
            // The watcher and member tabs drive the header's watch and done buttons; a missing tab
            // leaves those flags false.
            Tabs.OfType<WatchersTabViewModel>().FirstOrDefault()?.IfChanged(x => x.IamWatcher)
                .Do(x => { IamWatcher = x.IamWatcher; });
            Tabs.OfType<MembersGridViewModel>().FirstOrDefault()?.IfChanged(x => x.IamDone)
                .Do(x => { IamDone = x.IamDone; });
            Tabs.OfType<MembersGridViewModel>().FirstOrDefault()?.IfChanged(x => x.IamAssigneed)
                .Do(x => { IamAssigneed = x.IamAssigneed; });

            // IsCompactView must be set before initialization: in compact view history becomes the
            // first tab, otherwise it is a separate conducted child.
            if (IsCompactView)
            {
                // In compact view history becomes a tab, so the loop below conducts it and
                // Items.AddRange adds it; in the other branch it is added and conducted directly.
                // Either way it enters Items once.
                Tabs.Insert(0, TaskHistoryViewModel);
                // This selection is replaced a few lines down by the first tab that is not a
                // DescriptionViewModel, which is history again since it sits at index 0.
                SelectedTab = TaskHistoryViewModel;
            }
            else
            {
                Items.Add(TaskHistoryViewModel);
                TaskHistoryViewModel.ConductWith(this);
                TaskHistoryViewModel.Parent = this;
            }
            // Each tab is conducted with the panel and given it as parent before all of them are
            // added to Items.
            foreach (var tab in Tabs)
            {
                tab.ConductWith(this);
                tab.Parent = this;
            }
            Items.AddRange(Tabs);
            // The first tab other than the description tab is selected, so the description stays
            // out of the default choice.
            SelectedTab = Tabs.FirstOrDefault(x => !(x is DescriptionViewModel));

            _logger.Debug("Initializing for {0}", Task);
            // Start and end dates are kept in order: moving start past end drags end along, and
            // moving end before start drags start back. Skipped during binding so loaded data is
            // not altered.
            this.IfChanged(p => p.StartDate)
                .If(p => !IsDataBinding)
                .If(v => v.StartDate > EndDate)
                .Do(p => EndDate = p.StartDate).DisposeWith(Handlers);

            // Example: start day 3 and end day 5; moving end to day 1 sets start to day 1, and the
            // StartDate handler then finds start not after end and stops. A null date compares
            // false both ways, so an unset date never drags the other.
            this.IfChanged(p => p.EndDate)
                .If(p => !IsDataBinding)
                .If(v => v.EndDate < StartDate)
                .Do(p => StartDate = p.EndDate).DisposeWith(Handlers);

            // The handlers down to IsPrivate each copy one edited panel property into Task as soon
            // as it changes. AttachToDataChangedForTask copies Task changes back, and each
            // setter's equality check ends that round trip after one pass.
            this.IfChanged(p => p.Name)
                .If(p => !IsDataBinding)
                .Do(p => { Task.Name = p.Name; }).DisposeWith(Handlers);
            // Only the type name is written here; the type id changes through SelectedTaskType.
            this.IfChanged(p => p.TaskType)
                .If(p => !IsDataBinding)
                .Do(p => { Task.TaskTypeName = p.TaskType; }).DisposeWith(Handlers);
            this.IfChanged(p => p.EndDate)
                .If(p => !IsDataBinding)
                .Do(p => { Task.EndDate = p.EndDate; }).DisposeWith(Handlers);
            this.IfChanged(p => p.EstimatedHours)
                .If(p => !IsDataBinding)
                .Do(p => { Task.EstimatedHours = p.EstimatedHours; }).DisposeWith(Handlers);
            this.IfChanged(p => p.BillingType)
                .If(p => !IsDataBinding)
                .Do(p => { Task.BillingType = p.BillingType; }).DisposeWith(Handlers);
            this.IfChanged(p => p.BillingAmount)
                .If(p => !IsDataBinding)
                .Do(p => { Task.BillingAmount = p.BillingAmount; }).DisposeWith(Handlers);
            this.IfChanged(p => p.Budget)
                .If(p => !IsDataBinding)
                .Do(p => { Task.Budget = p.Budget; }).DisposeWith(Handlers);
            this.IfChanged(p => p.Billed)
                .If(p => !IsDataBinding)
                .Do(p => { Task.Billed = p.Billed; }).DisposeWith(Handlers);
            this.IfChanged(p => p.IsPrivate)
                .If(p => !IsDataBinding)
                .Do(p => { Task.IsPrivate = p.IsPrivate; }).DisposeWith(Handlers);
            this.IfChanged(p => p.StartDate)
                .If(p => !IsDataBinding)
                .Do(p => { Task.StartDate = p.StartDate; }).DisposeWith(Handlers);
            // Progress of 100 or more switches to the closed status for this type; dropping below
            // 100 from a completed status switches back to the default status.
            this.IfChanged(p => p.Progress)
                .If(p => !IsDataBinding)
                .Do(p =>
                {
                    Task.Progress = p.Progress;
                    // Example: setting progress to 100 selects ClosedTaskStatus; then setting 60
                    // while that status has TreatAsCompleted true selects DefaultTaskStatus;
                    // setting 60 under an open status leaves the status alone.
                    if (p.Progress >= 100)
                    {
                        SelectedTaskStatus = ClosedTaskStatus;
                    }
                    else if (SelectedTaskStatus?.TreatAsCompleted.Value == true)
                    {
                        SelectedTaskStatus = DefaultTaskStatus;
                    }
                }).DisposeWith(Handlers);

            // A null selection is skipped, so clearing the priority box leaves Task's priority as
            // it was. The status and type handlers below skip null the same way.
            this.IfChanged(p => p.SelectedPriority)
                .If(p => !IsDataBinding && p.SelectedPriority != null)
                .Do(p =>
                {
                    Task.PriorityId = p.SelectedPriority.Id;
                    Task.PriorityName = p.SelectedPriority.Name;
                }).DisposeWith(Handlers);

            this.IfChanged(p => p.SelectedTaskStatus)
                .If(p => !IsDataBinding && p.SelectedTaskStatus != null)
                .Do(p =>
                {
                    Task.TaskStatusId = p.SelectedTaskStatus.Id;
                    Task.TaskStatusName = p.SelectedTaskStatus.Name;
                }).DisposeWith(Handlers);

            this.IfChanged(p => p.SelectedTaskType)
                .If(p => !IsDataBinding && p.SelectedTaskType != null)
                .Do(p =>
                {
                    Task.TaskTypeId = p.SelectedTaskType.Id;
                    Task.TaskTypeName = p.SelectedTaskType.Name;
                    // Setting TaskType here triggers the TaskType handler above, which writes the
                    // same name into Task.TaskTypeName again.
                    TaskType = Task.TaskTypeName;
                }).DisposeWith(Handlers);

            // Unlike the other handlers this one runs during binding too, so binding
            // IsCheckedChangeMilestone writes back into Task.IsMilestone.
            this.IfChanged(p => p.IsCheckedChangeMilestone)
                .Do(p =>
                {
                    Task.IsMilestone = p.IsCheckedChangeMilestone;
                }).DisposeWith(Handlers);

        }

        /// <summary>
        /// Synchronous bind for a task already in memory. For an existing task with no loaded
        /// lists, a one-item list is built from the stored id and name so the combo boxes can show
        /// the current value before the full lists arrive.
        /// </summary>
        protected override void OnModelBind()
        {
            // With no Task, only the description flag, note reset, checklist flag and license
            // checks below run.
            if (Task != null)
            {
                // Copies stored task values into the panel properties; the milestone flag is set
                // only in OnModelBindAsync.
                Name = Task.Name;
                TaskType = Task.TaskTypeName;
                StartDate = Task.StartDate;
                EndDate = Task.EndDate;
                Progress = Task.Progress;
                EstimatedHours = Task.EstimatedHours;
                BillingType = Task.BillingType;
                BillingAmount = Task.BillingAmount;
                Budget = Task.Budget;
                Billed = Task.Billed;
                IsPrivate = Task.IsPrivate;
                if (IsNew)
                {
                    // New task descriptions arrive as HTML and are converted to the editor's rich
                    // text type first.
                    Task.Description = RichTextUtility.ConvertHtmlToRichText(Task.Description, DescriptionViewModel.TypeOfRichText);
                }
                else
                {
                    if (Priorities == null || SelectedPriority == null)
                    {
                        // Example: with no priority list, PriorityName High and PriorityId 2 give
                        // a one-item list holding that priority, already selected;
                        // OnModelBindAsync later replaces the list with
                        // ActivityDetails.AvailablePriorities.
                        SelectedPriority = new Priority
                        {
                            Name = Task.PriorityName,
                            Id = Task.PriorityId
                        };
                        Priorities = new[] { SelectedPriority };
                    }

                    if (TaskStatuses == null || SelectedTaskStatus == null)
                    {
                        SelectedTaskStatus = new TaskStatus
                        {
                            Name = Task.TaskStatusName,
                            Id = Task.TaskStatusId
                        };
                        TaskStatuses = new[] { SelectedTaskStatus };
                    }

                    if (TaskTypes == null || SelectedTaskType == null)
                    {
                        SelectedTaskType = new TaskType
                        {
                            Name = Task.TaskTypeName,
                            Id = Task.TaskTypeId
                        };
                        TaskTypes = new[] { SelectedTaskType };
                    }

                    // Shows the current parent and project names in the lookups before their own
                    // data is loaded.
                    UpdateLookUps();

                    DescriptionViewModel.Description = Task.Description;
                }
            }

            // Set even when Task is null, in which case IsNew is true.
            DescriptionViewModel.IsNew = IsNew;

            // Every note editor tab is emptied, so text from a previous bind does not carry over.
            Tabs
                .OfType<EditNoteViewModel>()
                .ForEach(x => { x.Description = string.Empty; });

            // Checklists are hidden for a new task whatever the setting says.
            ShowChecklists = !IsNew && ShowChecklists;
            // Tabs re-read IsEnabled after the panel state above has changed.
            Tabs.Apply(x => x.NotifyOfPropertyChange("IsEnabled"));

            // Editing is switched off for free or unlicensed use; an update notice is shown only
            // when editing is allowed and the user has not dismissed it.
            if (IsEnabled)
            {
                // IsFree is checked before IsNotLicensedVersion; either one disables the panel
                // with an error notice, and the update notice is considered only when neither
                // applies.
                if (_licenseService.License.IsFree)
                {
                    Notificator.AddSpecialMessage(EpUiResx.Editing_InExpired, SpecialNotify.Error);
                    IsEnabled = false;
                }
                else if (_licenseService.License.IsNotLicensedVersion)
                {
                    Notificator.AddSpecialMessage(SpecialNotify.LicenseError);
                    IsEnabled = false;
                }
                else
                {
                    if (_softwareService.UpdateAvailable && !SoftwareService.DismissUpdateMessage)
                    {
                        Notificator.AddSpecialMessage(SpecialNotify.SoftwareUpdate);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the full task from the server. A new task starts from the server default and then
        /// takes template values; a missing parent or project name is ignored and leaves that field
        /// empty.
        /// </summary>
        protected override async Task OnModelBindAsync()
        {
            if (IsNew)
            {
                // Page views are tracked separately for new and existing tasks.
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.TaskNewDetails);

                // A new task starts from the server's default activity, which replaces Task; IsNew
                // then depends on whether that default carries an empty id.
                ActivityDetails = await Ui.LoadDefaultNewActivity();

                Task = ActivityDetails.Activity;

                if (TemplateTask != null)
                {
                    Task.Name = TemplateTask.Name;
                    if (!TemplateTask.ParentName.IsNullOrEmpty())
                    {
                        try
                        {
                            // The parent id is looked up by the template's parent name; when the
                            // name is not found, EntityNotFoundException is swallowed and neither
                            // the parent id nor the parent name is set.
                            Task.ParentId = (await Ui.Cache.ActivityNames.GetByName(TemplateTask.ParentName, true)).Id;
                            Task.ParentName = TemplateTask.ParentName;
                        }
                        catch (EntityNotFoundException)
                        {
                        }
                    }

                    if (TemplateTask.StartDate.HasValue)
                    {
                        // Only the start date is taken from the template, and an empty one keeps
                        // the default.
                        Task.StartDate = TemplateTask.StartDate;
                    }

                    if (!TemplateTask.ProjectName.IsNullOrEmpty())
                    {
                        try
                        {
                            // The null-conditional gives a null id when GetByName returns null,
                            // which then fails the non-empty id test.
                            var projectId = (await Ui.Cache.ProjectsNames.GetByName(TemplateTask.ProjectName, false))?.Id;
                            // An empty project id keeps the template project name but sets no
                            // project id and no preselected type.
                            if (projectId.IsNotEmptyId())
                            {
                                Task.ProjectId = projectId;
                                // The first available type is preselected here and may still be
                                // replaced by the template type further down.
                                if (ActivityDetails.AvailableTaskTypes?.Any() == true)
                                {
                                    // pre-selected first TaskType
                                    Task.TaskTypeId = ActivityDetails.AvailableTaskTypes.First().Id;
                                }
                            }

                            Task.ProjectName = TemplateTask.ProjectName;
                        }
                        catch (EntityNotFoundException)
                        {
                        }
                    }

                    // The template description replaces the default description unconditionally,
                    // converted into the editor's rich text type.
                    Task.Description = RichTextUtility.ConvertHtmlToRichText(TemplateTask.Description, DescriptionViewModel.TypeOfRichText);
                    // Template priority and type are applied only with both a non-empty id and a
                    // name, so a partial template keeps the defaults.
                    if (((int?)TemplateTask.PriorityId.ToId()).IsNotEmptyOrNullId() && TemplateTask.PriorityName != null)
                    {
                        Task.PriorityId = TemplateTask.PriorityId;
                        Task.PriorityName = TemplateTask.PriorityName;
                    }

                    if (TemplateTask.Assignees != null)
                    {
                        // Assignees are replaced as a whole list, and only when the template has
                        // one.
                        Task.Assignees = TemplateTask.Assignees;
                    }

                    if (TemplateTask.MemberEmails != null && TemplateTask.MemberEmails.Any())
                    {
                        // IncludeMembers adds each template address both as a pending member and
                        // as a pending watcher.
                        await IncludeMembers(TemplateTask.MemberEmails.ToArray());
                    }

                    if (Ui.Metadata.IsTemplateTaskTypeSupported &&
                        ((int?)TemplateTask.TaskTypeId.ToId()).IsNotEmptyOrNullId() &&
                        TemplateTask.TaskTypeName.IsNotNullOrEmpty())
                    {
                        Task.TaskTypeId = TemplateTask.TaskTypeId;
                        Task.TaskTypeName = TemplateTask.TaskTypeName;
                    }
                }

                if (IncludeCreatorInWatchers)
                {
                    // Runs after template members, so a creator already added as a watcher is
                    // skipped by the duplicate check in IncludeWatcher.
                    await IncludeWatcher(Ui.AccountInfo.CurrentUser.EMail);
                }
            }
            else
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.TaskDetailsDetails);

                // An existing task is reloaded by id, and the panel then works on the fresh
                // Activity instead of the one it was given.
                ActivityDetails = await Ui.GetActivityDetails(Task.Id);
                Task = ActivityDetails.Activity;

                // A task the user may not edit is still shown, but read-only with a notice.
                if (!ActivityDetails.Activity.CanEdit)
                {
                    Notificator.AddMessage(EpUiResx.TaskView_CanEdit_Permission);
                    // A task that may not be edited still loads fully; only IsEnabled is switched
                    // off.
                    IsEnabled = false;
                }
            }

            Name = Task.Name;
            TaskType = Task.TaskTypeName;
            StartDate = Task.StartDate;
            EndDate = Task.EndDate;
            Progress = Task.Progress;
            EstimatedHours = Task.EstimatedHours;
            BillingType = Task.BillingType;
            BillingAmount = Task.BillingAmount;
            Budget = Task.Budget;
            Billed = Task.Billed;
            IsPrivate = Task.IsPrivate;
            // Set here and not in OnModelBind; its handler is not gated on binding, so it writes
            // the same value back into Task.IsMilestone.
            IsCheckedChangeMilestone = Task.IsMilestone;
            DescriptionViewModel.Description = Task.Description;

            // Option lists come from the loaded details and replace any one-item placeholders
            // built in OnModelBind.
            Users = ActivityDetails.AvailableUsersToAssign;
            Priorities = ActivityDetails.AvailablePriorities;
            TaskTypes = ActivityDetails.AvailableTaskTypes;
            // Statuses and the default and closed statuses depend on the task type, so they load
            // after TaskTypes is set.
            await LoadTaskTypeRelated();
            // SingleOrDefault gives null when no priority matches and throws if two share the
            // task's priority id; Priorities must be non-null here.
            SelectedPriority = Priorities.SingleOrDefault(p => p.Id == Task.PriorityId);
            foreach (var tab in Tabs)
            {
                // Tabs receive metadata, ids and details before they load their own data.
                tab.Metadata = Ui.Metadata;
                tab.TaskId = Task.Id.ToId();
                tab.ProjectId = Task.ProjectId.ToId();
                tab.ActivityDetails = ActivityDetails;
            }

            // Default tab choice, from lowest to highest precedence: members, attachments when a
            // new task has pre-added files, history in compact view, and the first enabled tab if
            // nothing was picked. OnModelBinded may still switch to messages.
            SelectedTab = Tabs.OfType<MembersGridViewModel>().FirstOrDefault();
            // A new task with attachments added before opening starts on the attachments tab.
            if (IsNew)
            {
                Tabs.OfType<AttachmentsGridViewModel>()
                    // ReSharper disable once PossibleNullReferenceException
                    .Where(x => x.PreAddedAttachments?.Count >= 1)
                    .Apply(x => { SelectedTab = x; });
            }

            Tabs.Apply(x => x.NotifyOfPropertyChange("IsEnabled"));
            // Compact view always opens on history, overriding the members and attachments choices
            // above.
            if (IsCompactView)
            {
                SelectedTab = TaskHistoryViewModel;
            }
            if (SelectedTab == null)
            {
                SelectedTab = Tabs.FirstOrDefault(x => x.IsEnabled);
            }

            // The lookups show current names first, then start refreshing their data.
            UpdateLookUps();
            ActivityLookUp.BeginRefreshData();
            ProjectLookUp.BeginRefreshData();
            // Change tracking is attached last so loading values above does not mark the task as
            // changed.
            AttachToDataChanged();

        }

        /// <summary>
        /// Runs after binding. Opening from a template counts as unsaved, so the user is prompted
        /// before closing. TemplateTask is then cleared so a later refresh does not reapply it.
        /// </summary>
        protected override void OnModelBinded()
        {
            if (!IsNew)
            {
                // Data?.Count >= 1 is false for null Data, so only a messages tab with at least
                // one loaded row is picked; this overrides the tab chosen in OnModelBindAsync.
                var messagesTab = Tabs?.OfType<MessagesGridViewModel>()
                    ?.FirstOrDefault(x => x.Data?.Count >= 1);
                if (messagesTab != null)
                {
                    SelectedTab = messagesTab;
                }
            }

            if(this.TemplateTask != null)
            {
                this.IsDataChanged = true;
            }
            
            TemplateTask = null;

            // Project-related lists load first; statuses are then taken from ActivityDetails and
            // matched to the task's status id, giving null when none matches.
            LoadProjectRelated();
            TaskStatuses = ActivityDetails.AvailableTaskStatuses;
            SelectedTaskStatus = TaskStatuses.SingleOrDefault(p => p.Id == Task.TaskStatusId);

            // Falls back to the first type when the stored type id is not in the list, and copies
            // its name back into Task.
            SelectedTaskType = TaskTypes.SingleOrDefault(p => p.Id == Task.TaskTypeId) ?? TaskTypes.FirstOrDefault();
            // Example: when TaskTypeId is missing from a list whose first item is Bug, Bug is
            // selected and its name copied into Task.TaskTypeName; with an empty list the
            // selection is null, Task keeps its name and the TaskType label becomes null. These
            // lines do not change the type id.
            Task.TaskTypeName = SelectedTaskType?.Name ?? Task.TaskTypeName;
            TaskType = SelectedTaskType?.Name;
        }

        /// <summary>
        /// Forwards to the first tab implementing IAttachmentContainerTabViewModel; with none, the
        /// file is ignored.
        /// </summary>
        public void AddAttachmentFromFile(string filename)
        {
            // ReSharper disable once PossibleNullReferenceException
            Tabs.OfType<IAttachmentContainerTabViewModel>()?.FirstOrDefault()?.AddAttachmentFromFile(filename);
        }

        public void ClearPreAddedAttachments()
        {
            // Throws when no tab implements IAttachmentContainerTabViewModel.
            Tabs.OfType<IAttachmentContainerTabViewModel>().FirstOrDefault().ClearPreAddedAttachments();
        }

        /// <summary>
        /// Adds the user with this e-mail as a pending watcher. Empty e-mail, a missing watcher
        /// tab, an unknown user or an already pending watcher change nothing. The match ignores
        /// case.
        /// </summary>
        public async Task IncludeWatcher(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return;
            }

            var watchers = Tabs.OfType<WatchersTabViewModel>().FirstOrDefault();
            if (watchers == null)
            {
                return;
            }

            // The full user list is fetched on every call, and the address is matched against each
            // mapped row's EMail.
            var allUsers = await Ui.AccountInfo.GetUsers();
            var rows = allUsers.Select(UserRow.MapRow);
            var user = rows?.FirstOrDefault(x => email.Equals(x.EMail, StringComparison.InvariantCultureIgnoreCase));
            // Duplicates are checked by Id against NewItemsData only, the pending list, so calling
            // twice with the same address adds the user once.
            if (user != null && watchers?.NewItemsData.All(x => x.Id != user.Id) == true)
            {
                watchers.NewItemsData.Add(user);
            }
        }

        public async Task IncludeMembers(params string[] emails)
        {
            if (emails == null || emails.Length == 0)
            {
                return;
            }

            // Either tab may be missing; each part of the loop skips its own missing tab and keeps
            // going.
            var watchers = Tabs.OfType<WatchersTabViewModel>().FirstOrDefault();
            var members = Tabs.OfType<MembersGridViewModel>().FirstOrDefault();
            var allUsers = await Ui.AccountInfo.GetUsers();
            var rows = allUsers.Select(UserRow.MapRow);

            // Each entry is trimmed of single quotes, double quotes and spaces at both ends; null
            // entries stay null and are skipped below, as are addresses with no matching user.
            foreach (var email in emails.Select(x => x?.Trim('\'', '"', ' ')))
            {
                if (string.IsNullOrEmpty(email))
                {
                    continue;
                }

                var user = rows?.FirstOrDefault(x => email.Equals(x.EMail, StringComparison.InvariantCultureIgnoreCase));
                if (user == null)
                {
                    continue;
                }

                if (watchers?.NewItemsData.All(x => x.Id != user.Id) == true)
                {
                    watchers.NewItemsData.Add(user);
                }

                // Without a members tab, or with the user already pending, the member part is
                // skipped; the watcher part above has already run.
                if (members?.NewItemsData.All(x => x.Id != user.Id) != true)
                {
                    continue;
                }

                // The member row copies the user's fields, converting the row id through ToId.
                var memberRow = new TaskAssigneeRow
                {
                    UserId = user.Id.ToId(),
                    UserName = user.Name,
                    EMail = user.EMail,
                    FirstName = user.FirstName,
                    LastName = user.LastName
                };
                if (user.Avatar != null)
                {
                    // Avatars are awaited one user at a time, so a slow image delays the remaining
                    // addresses.
                    var userImage = await user.Avatar;
                    memberRow.UserImage = userImage;
                }

                members.NewItemsData.Add(memberRow);
            }

            // Both tabs are bound once after the loop, not once per address.
            members?.EnsureDataBinded();
            watchers?.EnsureDataBinded();
        }

        private void UpdateLookUps()
        {
            // Task must be non-null here. The parent lookup is scoped to the task's project with
            // its project column hidden, and display values are set only when both id and name are
            // present.
            ActivityLookUp.ProjectId = Task.ProjectId.ToId();
            ActivityLookUp.IsProjectColumnVisible = false;
            if (!string.IsNullOrEmpty(Task.ParentName) && Task.ParentId.IsNotEmptyId())
            {
                ActivityLookUp.SetDisplayValue(Task.ParentId, Task.ParentName);
            }

            if (!string.IsNullOrEmpty(Task.ProjectName) && Task.ProjectId.IsNotEmptyId())
            {
                ProjectLookUp.SetDisplayValue(Task.ProjectId, Task.ProjectName);
            }
        }

        /// <summary>
        /// Runs once per panel; later binds return early because _isDataChanged stays set.
        /// Task-level subscriptions are rebuilt whenever Task is replaced.
        /// </summary>
        private void AttachToDataChanged()
        {
            if (_isDataChanged != null)
            {
                return;
            }
            // Task and custom field subscriptions come first; the Task handler rebuilds only the
            // task subscriptions when Task is replaced, and those also cover custom field values.
            AttachToDataChangedForTask();
            AttachToDataChangedForCustomFields();
            this.IfChanged(x => x.Task).Do(AttachToDataChangedForTask);
            // One composite covers panel fields, the description editor and each tab; description
            // and tab changes count only when their IsDataChanged turns true. The tab set is
            // captured with ToArray at this point.
            _isDataChanged = new CompositeDisposable(
                this.IfChanged(p => p.Name)
                    .Or(p => p.StartDate)
                    .Or(p => p.EndDate)
                    .Or(p => p.Progress)
                    .Or(p => p.EstimatedHours)
                    .Or(p => p.SelectedTaskStatus)
                    .Or(p => p.SelectedTaskType)
                    .Or(p => p.SelectedPriority)
                    .Or(p => p.IsCheckedChangeMilestone)
                    .Do(DataChanged),
                this.DescriptionViewModel
                    .IfChanged(p => p.IsDataChanged)
                    .If(x => x.IsDataChanged)
                    .Do(DataChanged),
                new CompositeDisposable(
                    Tabs.Select(t => t
                        .IfChanged(p => p.IsDataChanged)
                        .If(x => x.IsDataChanged)
                        .Do(DataChanged)).ToArray()
                )
            );
            _isDataChanged.DisposeWith(Handlers);
        }

        private void AttachToDataChangedForCustomFields()
        {
            // The previous subscription is disposed first, so repeated calls keep a single set of
            // handlers.
            if (_customFieldsDataChangedSubscription != null)
            {
                _customFieldsDataChangedSubscription.Dispose();
                _customFieldsDataChangedSubscription = null;
            }

            // No custom fields means no subscription, and the field stays null.
            if (Task.CustomFields == null)
            {
                return;
            }

            _customFieldsDataChangedSubscription = new CompositeDisposable(
                Task.CustomFields.Select(x => x.IfChanged(y => y.Values)
                    .Do(DataChanged)
                ).ToArray()
            );
        }

        private void AttachToDataChangedForTask()
        {
            // Disposing the old subscriptions first stops events from a replaced Task or details
            // object from reaching the panel. Task and ActivityDetails must both be non-null when
            // this runs.
            if (_taskDataChangedSubscription != null)
            {
                _taskDataChangedSubscription.Dispose();
                _taskDataChangedSubscription = null;
            }

            // Besides change tracking this wires Task to the panel: task values copy back to panel
            // properties, and project or type changes reload dependent lists and tabs.
            _taskDataChangedSubscription = new CompositeDisposable(
                Task.IfChanged(p => p.ParentId)
                    .Or(p => p.HoursLeft)
                    .Or(p => p.IsMilestone)
                    .Or(p => p.TaskTypeId)
                    .Or(p => p.CategoryId)
                    .Or(p => p.TaskVersionId)
                    .Or(p => p.Duration)
                    .Or(p => p.EstimatedHours)
                    .Or(p => p.BillingType)
                    .Or(p => p.BillingAmount)
                    .Or(p => p.Billed)
                    .Or(p => p.IsPrivate)
                    .Or(p => p.Budget)
                    .Or(p => p.ProjectId)
                    .Or(p => p.ActualCompletionDate)
                    .Or(p => p.CustomFields)
                    .Do(DataChanged),
                Task.IfChanged(p => p.TaskTypeId)
                    .If(p => !IsDataBinding)
                    .DoTask(LoadTaskTypeRelated),
                Task.IfChanged(p => p.PriorityId).Do(() =>
                {
                    // Task changes made outside the panel reselect the matching item, or null when
                    // the id is not in the list; the status and type handlers below work the same
                    // way.
                    SelectedPriority = Priorities.SingleOrDefault(p => p.Id == Task.PriorityId);
                }),
                Task.IfChanged(p => p.TaskStatusId).Do(() =>
                {
                    SelectedTaskStatus = TaskStatuses.SingleOrDefault(p => p.Id == Task.TaskStatusId);
                }),
                Task.IfChanged(p => p.TaskTypeId).Do(() =>
                {
                    SelectedTaskType = TaskTypes.SingleOrDefault(p => p.Id == Task.TaskTypeId);
                }),
                Task.IfChanged(p => p.Progress).Do(() => { Progress = Task.Progress; }),
                Task.IfChanged(p => p.Budget).Do(() => { Budget = Task.Budget; }),
                Task.IfChanged(p => p.BillingType).Do(() => { BillingType = Task.BillingType; }),
                Task.IfChanged(p => p.BillingAmount).Do(() => { BillingAmount = Task.BillingAmount; }),
                Task.IfChanged(p => p.Billed).Do(() => { Billed = Task.Billed; }),
                Task.IfChanged(p => p.IsPrivate).Do(() => { IsPrivate = Task.IsPrivate; }),
                Task.IfChanged(p => p.Name).Do(() => { Name = Task.Name; }),
                Task.IfChanged(p => p.EstimatedHours).Do(() => { EstimatedHours = Task.EstimatedHours; }),
                Task.IfChanged(p => p.StartDate).Do(() => { StartDate = Task.StartDate; }),
                Task.IfChanged(p => p.EndDate).Do(() => { EndDate = Task.EndDate; }),
                Task.IfChanged(p => p.ProjectId).If(p => !IsDataBinding).DoTask(async () =>
                {
                    // A project change outside binding refreshes project-dependent tabs, clears
                    // the parent, and the next handler reloads types and categories for the new
                    // project.
                    await BindMembersAndParentTasks(Task.ProjectId.ToId());
                }),
                Task.IfChanged(p => p.ProjectId).If(p => !IsDataBinding).Do(LoadProjectRelated),
                ActivityDetails.IfChanged(p => p.AvailableTaskStatuses).Do(async () =>
                {
                    // When the status list on ActivityDetails is replaced, statuses reload and the
                    // first one is taken if no status matched.
                    await LoadTaskTypeRelated();
                    SelectedTaskStatus ??= TaskStatuses?.FirstOrDefault();
                }),
                ActivityDetails.IfChanged(p => p.AvailableTaskTypes).Do(() =>
                {
                    LoadProjectRelated();
                    // A new type list reloads project lists and falls back to the first type when
                    // none is selected.
                    SelectedTaskType ??= TaskTypes?.FirstOrDefault();
                })
            );
            // Custom field values are also watched here, combined into the same disposable so both
            // are released together when Task changes.
            if (Task?.CustomFields != null)
            {
                _taskDataChangedSubscription = new CompositeDisposable(
                    Task.CustomFields.Select(x => x.IfChanged(p => p.Values)
                        .Do(DataChanged)
                    ).Union(new[] { _taskDataChangedSubscription }).ToArray()
                );
            }
        }

        /// <summary>
        /// Changes made while binding loaded data are ignored. Otherwise the task is marked changed
        /// and stamped with the local time.
        /// </summary>
        private void DataChanged()
        {
            if (IsDataBinding)
            {
                return;
            }

            IsDataChanged = true;
            // Stamped with local time, not UTC.
            Task.LastModificationDate = DateTime.Now;
        }

        /// <summary>
        /// Lets the owner clear or restore the changed flag directly, bypassing DataChanged and its
        /// timestamp; LoadDataChangedState below does the same with a given value.
        /// </summary>
        public void ResetDataChanged()
        {
            IsDataChanged = false;
        }

        public void LoadDataChangedState(bool changed)
        {
            IsDataChanged = changed;
        }

        /// <summary>
        /// Copies panel fields into Task. The description is written only for new tasks or when the
        /// editor reports a change, so an untouched server description is not overwritten by the
        /// editor's converted form.
        /// </summary>
        protected override void OnSubmitModel()
        {
            // The base submit runs first, then panel values overwrite Task.
            base.OnSubmitModel();
            Task.Name = Name;
            Task.Progress = Progress;
            if (IsNew || (DescriptionViewModel?.IsDataChanged ?? false))
            {
                Task.Description = DescriptionViewModel.Description;
            }

            Task.StartDate = StartDate;
            Task.EndDate = EndDate;
            Task.EstimatedHours = EstimatedHours;
            Task.BillingType = BillingType;
            Task.BillingAmount = BillingAmount;
            Task.Budget = Budget;
            Task.Billed = Billed;
            Task.IsPrivate = IsPrivate;
            // A null selection leaves Task's existing id and name; each of the three selections is
            // copied as a pair, so id and name stay matched.
            if (SelectedPriority != null)
            {
                Task.PriorityId = SelectedPriority.Id;
                Task.PriorityName = SelectedPriority.Name;
            }

            if (SelectedTaskStatus != null)
            {
                Task.TaskStatusId = SelectedTaskStatus.Id;
                Task.TaskStatusName = SelectedTaskStatus.Name;
            }

            if (SelectedTaskType != null)
            {
                Task.TaskTypeId = SelectedTaskType.Id;
                Task.TaskTypeName = SelectedTaskType.Name;
            }
        }

        /// <summary>
        /// Save order matters: validate, optionally reopen a closed project, copy child tab state
        /// into ActivityDetails, then create or update, then submit child tabs with the final task
        /// id.
        /// </summary>
        protected override async Task OnSubmitModelAsync()
        {
            // Validation runs before any server call; the project is read from the cache
            // afterwards.
            Task.Validate();

            var project = await Ui.Cache.ProjectsNames.TryGetById(Task.ProjectId);
            // The closed project is reopened only for a new task and only when the user said yes
            // in BindMembersAndParentTasks; existing tasks never reopen it here.
            if (project != null && IsNew && ReOpenClosedProject && project.ProjectStatusTreatAsCompleted)
            {
                await Ui.ReOpenClosedProject(project);
            }

            // The same Task object is placed into ActivityDetails, which is what gets created or
            // updated.
            ActivityDetails.Activity = Task;

            // Completion state is read before the update so the PDF prompt below only appears when
            // this save moves the task into a completed status.
            var wasCompleted = Task.TaskStatusCompleted;

            var singleAssigneAssigneeTab = Tabs.OfType<SingleAssigneeSlideViewModel>().FirstOrDefault();
            if (singleAssigneAssigneeTab != null)
            {
                // The single assignee is copied only when such a tab exists.
                ActivityDetails.Activity.SingleAssignee = singleAssigneAssigneeTab.SelectedAssignee;
            }

            var editNoteViewModel = Tabs.OfType<EditNoteViewModel>()?.FirstOrDefault();
            // A note is sent only when its text holds more than whitespace; an empty note editor
            // leaves NewNote untouched.
            if (editNoteViewModel != null && !string.IsNullOrWhiteSpace(editNoteViewModel.RichMessageText?.Description))
            {
                ActivityDetails.NewNote = editNoteViewModel.RichMessageText.Description;
                // The privacy flag travels with the note, and both are set only when the note has
                // text.
                ActivityDetails.IsPrivateNote = editNoteViewModel.IsPrivateNote;
            }

            var attachmentsTab = Tabs.OfType<AttachmentsGridViewModel>().FirstOrDefault();
            if (attachmentsTab != null)
            {
                // Attachments gathered by the attachments tab are sent along with the activity.
                ActivityDetails.AttachsToSubmit = attachmentsTab.GetAttachmentsToSubmit();
            }

            if (IsNew)
            {
                var watchersTab = Tabs.OfType<WatchersTabViewModel>().FirstOrDefault();
                if (watchersTab != null)
                {
                    // Watchers are sent only at creation; for existing tasks the watcher tab
                    // submits its own changes through SubmitChildModelsAsync.
                    ActivityDetails.WatchersToSubmit = watchersTab.Data.Cast<User>().ToList();
                }

                // new
                await ActivityDetails.CreateThisActivityWithAutoInserted(SubmitChildModelsAsync);
                // Task is replaced with the created activity so IsNew becomes false and dependent
                // flags are raised again.
                Task = ActivityDetails.Activity;
                EvtalixApplication.Telemetry.TrackMetric(TelemetryMetric.AddNewTask);
            }
            else
            {
                // An existing task is updated first and the tabs submit after, so their changes
                // target the saved task by its id.
                await ActivityDetails.UpdateActivity();

                await SubmitChildModelsAsync(Task.Id.ToId());

                // The export below runs only when save-all is on and this save moves the task into
                // a completed status; the base submit and the IsDataChanged reset follow in all cases.
                if (SaveAllWhenTaskClosed && !wasCompleted && SelectedTaskStatus?.TreatAsCompleted.Value == true)
                {
                    // The metric is recorded before the dialog, whether or not the user then
                    // agrees.
                    EvtalixApplication.Telemetry.TrackMetric(TelemetryMetric.ExportTaskToPdf);
                    var showDialog = _windowManager.ShowDialog(
                        new ConfirmationBoxViewModel
                        {
                            Message = EpUiResx.ConfirmationBoxViewModel_SaveIssueDetails_Message,
                            Title = EpUiResx.ConfirmationBoxViewModel_SaveIssueDetails_Title
                        });
                    // ShowDialog returns a nullable bool; only an explicit true continues, and
                    // false or null skips the export.
                    if (showDialog == true)
                    {
                        // The attachment folder dialog work runs on the UI dispatcher; failures are
                        // logged and do not fail the save.
                        _logger.DoInApplicationDispatcher(() =>
                        {
                            try
                            {
                                var attachmentsContainerTab = Tabs.OfType<IAttachmentContainerTabViewModel>().FirstOrDefault();
                                // The null-conditional covers a missing container tab; a null
                                // folder from either cause skips the PDF.
                                var folder = attachmentsContainerTab?.SaveAll();
                                // The PDF is written only if attachments were saved to a folder, since
                                // that folder is the target location.
                                if (Ui.Metadata.TaskDetailsAsPdfIsSupported && folder != null)
                                {
                                    // Example: type Bug, id 42 and name Login fails give "Bug 42
                                    // Login fails.pdf", escaped before it is joined with the
                                    // folder.
                                    var fileName = $"{Task.TaskTypeName} {Task.Id} {Task.Name}.pdf";
                                    _logger.Info($"Exporting to PDF '{fileName}'");
                                    // PDF download and write are fire-and-forget; errors inside this
                                    // task are not caught by the surrounding try block.
                                    System.Threading.Tasks.Task.Run(async () =>
                                    {
                                        // The task name can contain characters invalid in file names,
                                        // so the name is escaped before joining with the folder.
                                        var filePath = Path.Combine(folder, fileName.EscapeForFileName());
                                        var pdfData = await ActivityDetails.GetDetailsAsPdf();
                                        File.WriteAllBytes(filePath, pdfData);
                                    });
                                    EvtalixApplication.Telemetry.TrackMetric(TelemetryMetric.ExportCustomTaskUsagePDF);
                                }
                            }
                            catch (Exception e)
                            {
                                _logger.Error(e, "An error while saving all attachments and details as pdf");

                            }
                        }, nameof(OnSubmitModelAsync));
                    }
                }
            }

            // The changed flag is reset only after the base submit finishes, so an exception above
            // leaves it set.
            await base.OnSubmitModelAsync();
            IsDataChanged = false;
            // Any tab still flagged after a full submit is only logged, not corrected.
            Tabs.Where(x => x.IsDataChanged).ForEach(x => _logger.Warn(
                $"tab {x.DisplayName} marked as changed after submitting all changes"));
        }

        public async Task SubmitModelsAndCloseAsync()
        {
            // TryClose runs only after submission completes; an exception from submission skips
            // the close.
            await base.SubmitModelAsync();
            TryClose();
        }

        /// <summary>
        /// Each tab gets the id before it submits, so tabs submit against the saved task in Tabs
        /// order, one after another.
        /// </summary>
        protected async Task SubmitChildModelsAsync(int id)
        {
            // Tabs submit sequentially in Tabs order; an exception from one tab stops the
            // remaining ones.
            foreach (var tab in Tabs)
            {
                tab.TaskId = id;
                await tab.SubmitModelAsync();
            }
        }

        #region IHandle<TaskNotifyEventBase> Members

        /// <summary>
        /// Reacts to task events from the aggregator. Operator precedence groups this as (Task !=
        /// null &amp;&amp; same id) || (IsNew &amp;&amp; a create event), so a new panel reacts to
        /// any create event.
        /// </summary>
        public void Handle(TaskNotifyEventBase message)
        {
            if (Task != null && message.TaskId == Task.Id.ToId() ||
                IsNew && message.EventType == EntityEventType.Create)
            {
                // Refresh runs off the calling thread after a 300 ms pause while holding a busy
                // ticket, so the panel shows busy until the delay ends.
                System.Threading.Tasks.Task.Run(async () =>
                {
                    using (BusyWatcher.GetTicket())
                    {
                        await System.Threading.Tasks.Task.Delay(300);
                        // Rechecked after the delay: for a new panel this only refreshes once Task
                        // has taken the id of the created task, so create events for other tasks
                        // do nothing.
                        if (message.TaskId == Task.Id.ToId())
                        {
                            BeginRefreshData();
                        }
                    }
                });
            }
        }

        #endregion

        /// <summary>
        /// A refresh after binding keeps the tab the user had open; base.RefreshData may reselect
        /// tabs during binding, so the selection is saved first and restored afterward.
        /// </summary>
        public override async Task RefreshData()
        {
            if (!_isDataBinded)
            {
                await base.RefreshData();
                return;
            }

            var tmpTab = SelectedTab;

            await base.RefreshData();

            SelectedTab = tmpTab;
        }

        protected void LoadProjectRelated()
        {
            // ActivityDetails and its type list must be non-null, since FirstOrDefault on a null
            // list throws.
            TaskCategories = ActivityDetails.AvailableTaskCategories;
            TaskTypes = ActivityDetails.AvailableTaskTypes;
            // Keeps the task's own type when it is still available for the project, else takes the
            // first one; empty lists give null.
            SelectedTaskType = TaskTypes.FirstOrDefault(x => Task != null && x.Id == Task.TaskTypeId)
                                ?? TaskTypes.FirstOrDefault();
        }

        /// <summary>
        /// Status lists depend on type and workflow; the selection becomes null when the task's
        /// status is not in the new list.
        /// </summary>
        protected async Task LoadTaskTypeRelated()
        {
            TaskStatuses = ActivityDetails.AvailableTaskStatuses;
            // Closed and default statuses are fetched one after another for the task's type and
            // workflow; both feed the Progress handler.
            ClosedTaskStatus = await Ui.AccountInfo.DefaultClosedTaskStatus(Task.TaskTypeId, Task.WorkflowId);
            DefaultTaskStatus = await Ui.AccountInfo.DefaultTaskStatus(Task.TaskTypeId, Task.WorkflowId);
            // The task's status is reselected from the new list.
            SelectedTaskStatus = TaskStatuses.SingleOrDefault(p => p.Id == Task.TaskStatusId);
        }

        /// <summary>
        /// An empty project id returns before any tab or parent is touched.
        /// </summary>
        protected async Task BindMembersAndParentTasks(int projectId)
        {
            if (projectId.IsEmptyId())
            {
                return;
            }

            // Each tab implementing IProjectDepended gets the current task and project ids and
            // starts reloading.
            foreach (var tab in Tabs.OfType<IProjectDepended>())
            {
                tab.TaskId = Task.Id.ToId();
                tab.ProjectId = Task.ProjectId.ToId();
                tab.BeginRefreshData();
            }

            // The parent belonged to the old project, so it is cleared and the parent lookup
            // reloads for the new project.
            Task.ParentId = null;
            Task.ParentName = null;
            ActivityLookUp.ProjectId = Task.ProjectId.ToId();
            ActivityLookUp.BeginRefreshData();

            // A project missing from the cache skips the prompt and leaves ReOpenClosedProject
            // unchanged.
            var project = await Ui.Cache.ProjectsNames.TryGetById(Task.ProjectId);

            // Asks only for new tasks; the answer is stored and acted on at save.
            if (IsNew && project != null && project.ProjectStatusTreatAsCompleted)
            {
                // The prompt appears only for new tasks on a project whose status counts as
                // completed; the answer overwrites any earlier one.
                if (_messageService.Show(EpUiResx.ConfirmationBox_ReOpenClosedProject_Message,
                        EpUiResx.ConfirmationBox_ReOpenClosedProject_Title, MessageButton.YesNo,
                        MessageImage.Question) == MessageResult.Yes)
                {
                    ReOpenClosedProject = true;
                }
                else
                {
                    ReOpenClosedProject = false;
                }
            }
        }

        public void Open(ProductLinks link)
        {
            _webBrowserService.Open(link);
        }

        /// <summary>
        /// Drop handling: plain files come first, then virtual files from mail clients, then HTML
        /// or text, which is posted into a note or the description.
        /// </summary>
        private void InitializeDrop()
        {
            DragEnterCommand = new DelegateCommand<DragEventArgs>(args =>
            {
                // Every drag is accepted as a copy.
                args.Effects = DragDropEffects.Copy;
            });
            DragLeaveCommand = new DelegateCommand<DragEventArgs>(args =>
            {
                // Leaving the panel needs no cleanup, so this handler does nothing.
                return;
            });
            DragOverCommand = new DelegateCommand<DragEventArgs>(args =>
            {
                args.Effects = DragDropEffects.Copy;
                // Marking the event handled stops it from being processed further along the route.
                args.Handled = true;
            });
            DropCommand = new DelegateCommand<DragEventArgs>(args =>
            {
                // Looked up once per drop; null when there is no attachments tab, in which case
                // dropped files are ignored.
                var attachGridViewModel = Tabs.OfType<AttachmentsGridViewModel>().FirstOrDefault();
                // The format list is read but not used.
                var _ = args.Data.GetFormats();
                if (args.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    // The cast yields null for a non-array payload, and nothing is attached then.
                    if (args.Data.GetData(DataFormats.FileDrop, true) is string[] fileNames)
                        foreach (var fileName in fileNames)
                        {
                            // Each dropped file path is added to the attachments tab.
                            attachGridViewModel?.AddAttachmentFromFile(fileName, false);
                        }
                }
                else if (args.Data.GetDataPresent("FileGroupDescriptor"))
                {
                    if (args.Data.GetDataPresent("FileGroupDescriptorW"))
                    {
                        try
                        {
                            string fileName;
                            // The file name comes from the ANSI descriptor format, while presence
                            // of the Unicode format is what allows this path.
                            using (var fs = (Stream)args.Data.GetData("FileGroupDescriptor"))
                            {
                                // The descriptor stream is disposed as soon as the file name has
                                // been read.
                                fileName =
                                    AttachmentsGridViewModelBase<Model.Attachment>.GetFileNameByFileGroupDescriptor(fs);
                            }

                            if (args.Data.GetDataPresent("FileContents"))
                            {
                                // Contents are used only when both the contents and an attachments
                                // tab exist; that tab is then selected.
                                var fileContents = args.Data.GetData("FileContents", true);
                                if (fileContents != null && attachGridViewModel != null)
                                {
                                    var fs2 = AttachmentsGridViewModelBase<Model.Attachment>.GetStreamByFileContents(fileContents);
                                    attachGridViewModel.AddAttachmentFromStream(fileName, fs2, false);
                                    SelectedTab = attachGridViewModel;
                                }
                            }
                        }
                        catch (COMException)
                        {
                            // When reading the virtual file fails with a COM error, the drop is
                            // handed on through an aggregator event on the UI thread; its callback
                            // receives the extracted drop data as s.
                            EventAggregator.PublishOnUIThread(new DragAndDropFileEvent
                            {
                                ProcessFropData = s =>
                                {
                                    if (s.IsMail)
                                    {
                                        // The HTML mail body is preferred; the plain body is used
                                        // only when no HTML exists, and is then wrapped as
                                        // preformatted text.
                                        var ishtml = true;
                                        var body = s.MailHtmlBody;
                                        if (body.IsNullOrEmpty())
                                        {
                                            body = s.MailBody;
                                            ishtml = false;
                                        }

                                        if (!body.IsNullOrEmpty())
                                        {
                                            // The mail header block is placed into the body before
                                            // posting.
                                            body = GenerateConvertedEmailBody(s.MailSubject, s.MailSenderName,
                                                s.MailSenderEmailAddress, body, s.MailReceivedTime);
                                            PostDropText(body, ishtml);
                                        }
                                    }

                                    // File and stream attachments from the drop are added after
                                    // any mail text.
                                    foreach (var filename in s.FileAttachments)
                                    {
                                        attachGridViewModel?.AddAttachmentFromFile(filename, false);
                                    }

                                    foreach (var attachment in s.StreamAttachments)
                                    {
                                        attachGridViewModel?.AddAttachmentFromStream(attachment.Key, attachment.Value,
                                            true);
                                    }

                                    // Runs off the UI thread after all attachments are queued.
                                    System.Threading.Tasks.Task.Run(() => attachGridViewModel?.RefreshCache());
                                }
                            });
                        }
                    }
                }
                else // another drop data (Google link, Browser links)
                {
                    // HTML is preferred over plain text; a payload that is not a string becomes
                    // null and PostDropText ignores it.
                    if (args.Data.GetDataPresent(DataFormats.Html, true))
                    {
                        var text = args.Data.GetData(DataFormats.Html, true) as string;
                        PostDropText(text, true);
                    }
                    else if (args.Data.GetDataPresent(DataFormats.UnicodeText, true))
                    {
                        var text = args.Data.GetData(DataFormats.UnicodeText, true) as string;
                        PostDropText(text, false);
                    }

                }
            });
        }

        /// <summary>
        /// Posts dropped text into the note editor when there is one; otherwise, only in the Ep
        /// product, appends it to the description below a rule. Plain text is wrapped in pre so
        /// line breaks survive. Empty text does nothing.
        /// </summary>
        private void PostDropText(string body, bool ishtml)
        {
            if (body.IsNullOrEmpty())
            {
                return;
            }
            var editNoteViewModel = Tabs.OfType<EditNoteViewModel>().FirstOrDefault();
            if (editNoteViewModel != null)
            {
                // The dropped text is converted to the note editor's rich text type and replaces
                // the editor's text rather than appending to it.
                body = RichTextUtility.ConvertHtmlToRichText(body, editNoteViewModel.RichMessageText.TypeOfRichText);
                // In Markdown notes plain text is wrapped in pre after conversion to keep its
                // layout.
                if (!ishtml && editNoteViewModel.RichMessageText.TypeOfRichText == TypeOfRichText.Markdown)
                {
                    body = "<pre>" + body + "</pre>";
                }
                editNoteViewModel.RichMessageText.Description = body;
            }
            else if (ProductInfo.Current.IsEp)
            {
                // Example: description abc and plain text x give abc<br/><hr/><pre>x</pre>; an
                // empty description takes just <pre>x</pre>.
                if (!this.DescriptionViewModel.Description.IsNullOrEmpty())
                {
                    this.DescriptionViewModel.Description += "<br/><hr/>";
                }
                this.DescriptionViewModel.Description = this.DescriptionViewModel.Description ?? string.Empty;
                if (!ishtml)
                {
                    body = "<pre>" + body + "</pre>";
                }
                this.DescriptionViewModel.Description += body;
            }
            // Runs after any non-empty text, even when neither branch posted it.
            SelectHistoryTab();
        }

        private void SelectHistoryTab()
        {
            // History is found in Tabs only in compact view, where OnInitialize inserted it;
            // otherwise the selection does not change.
            var history = Tabs
                .OfType<TaskHistoryViewModel>()
                .FirstOrDefault(x => x.IsEnabled);
            if (history != null)
            {
                SelectedTab = history;
            }
        }

        /// <summary>
        /// Builds the HTML body used when a dropped mail is posted as text: a From/Date/Subject
        /// header block followed by the mail body. A null body gives just the header. Date uses the
        /// "D" long date pattern of the current culture.
        /// </summary>
        public static string GenerateConvertedEmailBody(string subject, string senderName, string senderEmailAddress, string htmlBody, DateTime mailReceivedTime)
        {

            // Header values are inserted into the HTML as given, without HTML escaping.
            var headerBuilder = $@"<div><strong>From:</strong> {senderName} [{senderEmailAddress}]<br /><strong>Date:</strong> {mailReceivedTime:D}<br /><strong>Subject:</strong> {subject} <br /><br /></div>";
            var bodyBuilder = new StringBuilder(htmlBody ?? string.Empty);
            // Characters 65534 (U+FFFE) and 65279 (U+FEFF, byte order mark / zero width no-break
            // space) are replaced with plain spaces so they do not end up inside the note or
            // description text.
            bodyBuilder.Replace((char)65534, ' ');
            bodyBuilder.Replace((char)65279, ' ');
            // The header goes after the opening body tag when one exists, otherwise at the very
            // start, so a full HTML document keeps a valid structure.
            bodyBuilder = InsertConvertedFromHeader(bodyBuilder, headerBuilder);

            return bodyBuilder.ToString();
        }

        /// <summary>
        /// Mutates and returns the same StringBuilder. Only the first body start tag is used;
        /// matching ignores case, so "&lt;BODY class=x&gt;" counts.
        /// </summary>
        public static StringBuilder InsertConvertedFromHeader(StringBuilder body, string header)
        {
            // Whitespace must follow the tag name before any attributes, so <body> and <body
            // class=x> match but <bodyx> does not.
            string pattern = @"<body(?:\s[^>]*)*>"; // Regex pattern to match the body start tag with its attributes

            // Find the position to insert the header based on the regex pattern
            Match match = Regex.Match(body.ToString(), pattern, RegexOptions.IgnoreCase);

            // If the match is found, insert the header after the match index
            if (match.Success)
            {
                // Insert point is right after the matched tag, e.g. a tag at index 10 of length 6
                // puts the header at index 16.
                body.Insert(match.Index + match.Length, header);
            }
            else
            {
                // If no body tag is found, insert the header at the beginning
                body.Insert(0, header);
            }

            // The same builder instance that was passed in is returned.
            return body;
        }
    }

}
