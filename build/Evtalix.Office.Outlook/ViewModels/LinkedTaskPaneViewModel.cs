/*
 * Drives an Outlook side pane that shows, creates, links or unlinks a task for the selected
 * Outlook item. Selecting an item turns its SubjectId into an Activity and binds
 * TaskDetailsViewModel to it on a background task, asking first whether to save unsaved edits.
 * Selections that arrive while a bind is running are parked and replayed when it ends.
 * CurrentState picks which part of the pane is shown, and the click handlers move between those
 * states while writing the link through PaneItemLink. TaskDetailsViewModel and ActivityLookUp must
 * be assigned before OnInitialize runs, because it dereferences both.
 */
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.EasyProjects.Ui.LookUps;
using Evtalix.EasyProjects.Ui.ViewModels.TaskView;
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Model;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Office.Outlook.Ui;
using Evtalix.Services;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using TaskStatus = System.Threading.Tasks.TaskStatus;

namespace Evtalix.Office.Outlook.ViewModels
{
    public class LinkedTaskPaneViewModel : ViewModelBase, INotifyPanel
    {
        private readonly OutlookConnection _outlookConnection;
        private readonly ISoftwareService _softwareService;
        private readonly Func<Task<IConnection>> _conFunc;
        private readonly IEventAggregator _eventAggregator;
        private readonly IMessageService _messageService;

        /// <summary>
        /// Pane modes: nothing selected, an item with no linked task where the user picks create or
        /// link, editing a new task, or showing a linked one.
        /// </summary>
        public enum State
        {
            NoSelectedItem,
            SelectAction,
            CreateNew,
            ShowExisted
        }

        /// <summary>
        /// Non-null while a bind started by BindDetailsToActivity is running; SelectItem starts a
        /// new bind only when this is null, and the bind's continuation clears it.
        /// </summary>
        private Task CurrentRefreshDataTask;
        /// <summary>
        /// Most recent selection, read and cleared by the bind continuation, which rebinds to it;
        /// SelectItem writes it on every selection, including ones it binds at once.
        /// </summary>
        private Activity LastActivityToBind;
        private PaneItemLink LastItemLinkToBind;

        public NotificationsViewModel NotificationsViewModel
        {
            get => _notificationsViewModel;
            set
            {
                if (Equals(_notificationsViewModel, value)) return;
                _notificationsViewModel = value;
                NotifyOfPropertyChange(() => NotificationsViewModel);
            }
        }

        public TaskDetailsViewModel TaskDetailsViewModel
        {
            get => _taskDetailsViewModel;
            set
            {
                if (Equals(_taskDetailsViewModel, value)) return;
                _taskDetailsViewModel = value;
                NotifyOfPropertyChange(() => IsUnlinkAllow);
                NotifyOfPropertyChange(() => TaskDetailsViewModel);
            }
        }

        public PaneItemLink ItemLink
        {
            get => _itemLink;
            set
            {
                if (Equals(_itemLink, value)) return;
                _itemLink = value;
                NotifyOfPropertyChange(() => IsUnlinkAllow);
                NotifyOfPropertyChange(() => ItemLink);
            }
        }

        public string TaskDisplayName
        {
            get => taskDisplayName;
            set
            {
                if (string.Equals(taskDisplayName, value)) return;
                taskDisplayName = value;
                NotifyOfPropertyChange(() => TaskDisplayName);
            }
        }

        public bool IsPinned
        {
            get => _isPinned;
            set
            {
                if (_isPinned == value) return;
                _isPinned = value;
                NotifyOfPropertyChange(() => IsPinned);
            }
        }

        /// <summary>
        /// Unlinking is offered only for a saved task shown in ShowExisted whose link is a
        /// MailItemLink.
        /// </summary>
        public bool IsUnlinkAllow => !TaskDetailsViewModel.IsNew
                                     && ItemLink != null
                                     && CurrentState == State.ShowExisted
                                     && ItemLink is MailItemLink;


        public bool StateNoItemSelected => CurrentState == State.NoSelectedItem;
        public bool StateSelectAction => CurrentState == State.SelectAction;
        /// <summary>
        /// The details view is shown both while creating a task and while showing a linked one.
        /// </summary>
        public bool StateShowDetails => CurrentState == State.CreateNew || CurrentState == State.ShowExisted;


        public State CurrentState
        {
            get => _currentState;
            set
            {
                if (_currentState == value) return;

                _currentState = value;

                // These properties are computed from CurrentState, so each state change must raise
                // their notifications as well.
                NotifyOfPropertyChange(() => IsUnlinkAllow);
                NotifyOfPropertyChange(() => StateNoItemSelected);
                NotifyOfPropertyChange(() => StateSelectAction);
                NotifyOfPropertyChange(() => StateShowDetails);
                NotifyOfPropertyChange(() => CurrentState);
            }
        }

        /// <summary>
        /// Leaves every injected service unset; only the other constructor supplies them.
        /// </summary>
        public LinkedTaskPaneViewModel()
        {
        }

        public LinkedTaskPaneViewModel(
            OutlookConnection outlookConnection,
            ISoftwareService softwareService,
            Func<Task<IConnection>> conFunc,
            IEventAggregator eventAggregator,
            IMessageService messageService)
            : base(false)
        {
            _outlookConnection = outlookConnection;
            _softwareService = softwareService;
            _conFunc = conFunc;
            _eventAggregator = eventAggregator;
            _messageService = messageService;
        }

        /// <summary>
        /// TaskDetailsViewModel is put in Items and given this pane as Parent and a compact layout;
        /// the task display name is lowercased before it is stored.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            
            ActivityLookUp.Parent = this;
            Items.Add(TaskDetailsViewModel);
            
            TaskDetailsViewModel.Parent = this;
            TaskDetailsViewModel.IsCompactView = true;
            TaskDisplayName = ProductInfo.Current.TaskDisplayName.ToLower();
        }

        /// <summary>
        /// Ignored while pinned, which is how a cancelled save prompt keeps the current task on
        /// screen. Notifications are cleared, the license result enables or disables both view
        /// models, and any task chosen for linking is cleared.
        /// </summary>
        public void SelectItem(PaneItemLink item)
        {
            if (IsPinned) return;

            Notificator.ClearAll();
            TaskDetailsViewModel.IsEnabled = IsEnabled = CheckLicense();
            SelectedExistedTaskId = null;


            if (item == null)
            {
                // With no item, unsaved edits keep the details visible instead of blanking the
                // pane.
                CurrentState = TaskDetailsViewModel.IsDataChanged
                    ? State.ShowExisted
                    : State.NoSelectedItem;
                return;
            }
            item.AsRead();


            var subjectId = item?.SubjectId;
            // An item without a SubjectId yields an Activity with the default Id, which later
            // compares as an empty task.
            var selectedActivity = new Activity();
            if (subjectId.HasValue)
                selectedActivity.Id = subjectId.Value.ToStringId();

            LastActivityToBind = selectedActivity;
            LastItemLinkToBind = item;
            // When a bind is already running, the selection is only parked in the two fields above
            // and the running bind's continuation picks it up.
            if (CurrentRefreshDataTask == null)
            {
                BindDetailsToActivity(selectedActivity, item);
            }

            // BindDetailsToActivity pins the pane when the user cancels the save prompt, so the
            // state must not change after that.
            if (IsPinned)
                return;



            // State table: no task and no edits, outside CreateNew, gives SelectAction; no task
            // and no edits while in CreateNew stays CreateNew; no task with unsaved edits gives
            // SelectAction; a linked task gives ShowExisted.
            if (subjectId.IsEmptyOrNullId() && CurrentState != State.CreateNew && !TaskDetailsViewModel.IsDataChanged)
            {
                CurrentState = State.SelectAction;
            }
            else if (subjectId.IsEmptyOrNullId())
            {
                if (!TaskDetailsViewModel.IsDataChanged)
                {
                    CurrentState = State.CreateNew;
                }
                else
                {
                    CurrentState = State.SelectAction;
                }
            }
            else
            {
                CurrentState = State.ShowExisted;
            }
        }
        


        /// <summary>
        /// Rebinds only when the Activity Id differs from the shown task's; with the same Id it
        /// just swaps ItemLink. Worked trace: SelectItem binds item A at once and also parks A, so
        /// the continuation calls this again with A, finds equal Ids and only sets ItemLink.
        /// </summary>
        private void BindDetailsToActivity(Activity activity, PaneItemLink item)
        {
            if (TaskDetailsViewModel.Task?.Id != activity.Id)
            {
                bool saveChanges = false;


                // Ask about save data
                if (TaskDetailsViewModel.IsDataChanged)
                {
                    // Yes saves the current edits before switching; No drops them; Cancel pins the
                    // pane and leaves everything as it was.
                    var saveResult = _messageService.Show(
                        "Do you want to save your changes?",
                        ProductInfo.Current.ProductName,
                        MessageButton.YesNoCancel,
                        MessageImage.Question);

                    if (saveResult == MessageResult.Cancel)
                    {
                        IsPinned = true;
                        return;
                    }

                    if (saveResult == MessageResult.Yes)
                    {
                        saveChanges = true;
                    }
                    else if (saveResult == MessageResult.No)
                    {
                        // When the target has no task, the pane goes straight to SelectAction with
                        // the edits reset; otherwise they are dropped when Task is replaced below.
                        if (activity.Id.IsEmptyId())
                        {
                            CurrentState = State.SelectAction;
                            TaskDetailsViewModel.ResetDataChanged();
                        }
                    }
                }

                // Runs on the thread pool. The save and the link come first because ItemLink still
                // refers to the previous item at that point; only then is ItemLink switched, old
                // pre-added attachments cleared and the new Activity loaded.
                CurrentRefreshDataTask = Task.Run(async () =>
                    {
                        // Save changes
                        if (saveChanges)
                        {
                            await SubmitModelAsync();
                            ItemLink.LinkItemWithTaskId(TaskDetailsViewModel.Task.Id.ToId());
                        }

                        ItemLink = item;

                        TaskDetailsViewModel.ClearPreAddedAttachments();
                        TaskDetailsViewModel.Task = activity;
                        await RefreshData();
                    });



                // Runs after the bind ends, whether it succeeded or faulted. The parked selection
                // is taken and cleared before rebinding, so a selection made during the rebind is
                // parked for the next round.
                CurrentRefreshDataTask.ContinueWith(t =>
                {
                    var lastActivityToBind = LastActivityToBind;
                    LastActivityToBind = null;

                    var lastItemLinkToBind = LastItemLinkToBind;
                    LastItemLinkToBind = null;

                    if (lastActivityToBind != null)
                    {
                        // After a faulted bind, the parked selection is dropped rather than
                        // retried.
                        if (!t.IsFaulted)
                        {
                            BindDetailsToActivity(lastActivityToBind, lastItemLinkToBind);
                        }
                    }

                    // When loading failed because the task no longer exists, the details get a
                    // placeholder Activity with Id "-1", the edits are reset and the pane offers
                    // create or link again.
                    if (TaskDetailsViewModel?.NotificationsViewModel?.LastEvent?.Exception is EntityNotFoundException)
                    {
                        TaskDetailsViewModel.Task = new Activity { Id = "-1" };
                        TaskDetailsViewModel.ResetDataChanged();
                        CurrentState = State.SelectAction;
                    }


                    // The task field is read and cleared before disposal; only a task that ran to
                    // completion is disposed, and any error from that is passed to the logger
                    // helper.
                    var task = CurrentRefreshDataTask;
                    CurrentRefreshDataTask = null;
                    if (task != null)
                    {
                        _logger.DoAndHandleAsNonCriticalException(
                            () =>
                            {
                                if (task.Status == TaskStatus.RanToCompletion)
                                    task.Dispose();
                            },
                            nameof(BindDetailsToActivity),
                            false);
                    }
                });
            }
            else
            {
                ItemLink = item;
            }
        }


        /// <summary>
        /// Pre-added attachments are cleared first, so calling this again replaces the staged files
        /// instead of adding to them. Errors are logged and swallowed, so a partly staged set can
        /// remain.
        /// </summary>
        public void AddEmailMessageAsAttachment(PaneItemLink item, bool withAttachments = true)
        {
            try
            {
                if (item == null) return;
                TaskDetailsViewModel.ClearPreAddedAttachments();

                if (SettingsManager.Current.ConvertToSettings.AddEmailAsAttachment)
                {
                    // The item is written to a file that is deleted right after
                    // AddAttachmentFromFile returns, so that call must already have taken what it
                    // needs from the file.
                    var emailPath = item.SaveAsPath();
                    TaskDetailsViewModel.AddAttachmentFromFile(emailPath);
                    File.Delete(emailPath);
                }

                // withAttachments lets the linking path turn off the item's attachments even when
                // the general setting includes them.
                if (withAttachments && SettingsManager.Current.ConvertToSettings.IncludeAttachments)
                {
                    AddAttachments(item);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error when adding Email message as attachment.");
            }
        }


        /// <summary>
        /// A failure on one attachment stops the loop; files added before it stay staged and the
        /// error is only logged.
        /// </summary>
        public void AddAttachments(PaneItemLink item)
        {
            try
            {
                foreach (var attachmentPath in item.GetAttachments())
                    TaskDetailsViewModel.AddAttachmentFromFile(attachmentPath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error when adding attachments from email.");
            }
        }


        /// <summary>
        /// Starts a blank Activity with a template filled from the item's subject, HTML body and
        /// start date; with no item these fields are null. Recipients are added only when the
        /// setting is on, and the email is staged as an attachment before the refresh starts.
        /// </summary>
        public void CreateNewClick()
        {
            var item = ItemLink;
            CurrentState = State.CreateNew;
            TaskDetailsViewModel.Task = new Activity();
            TaskDetailsViewModel.TemplateTask = new ActivityTemplate { Name = item?.Subject, Description = item?.HTMLBody, StartDate = item?.StartDate };
            if (SettingsManager.Current.ConvertToSettings.IncludeRecipientsWhenLinking) TaskDetailsViewModel.TemplateTask.MemberEmails = ItemLink.GetRecipients().ToList();

            AddEmailMessageAsAttachment(item);
            BeginRefreshData();
        }


        private int? _selectedExistedTaskId;
        private bool _isPinned;
        private NotificationsViewModel _notificationsViewModel;
        private State _currentState;
        private TaskDetailsViewModel _taskDetailsViewModel;
        private PaneItemLink _itemLink;
        private string taskDisplayName;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Cleared on every selection in SelectItem and set after SaveClick; IsTaskToLinkSelected
        /// depends on it.
        /// </summary>
        public int? SelectedExistedTaskId
        {
            get => _selectedExistedTaskId;
            set
            {
                if (SelectedExistedTaskId == value) return;
                _selectedExistedTaskId = value;
                NotifyOfPropertyChange(() => IsTaskToLinkSelected);
                NotifyOfPropertyChange(() => SelectedExistedTaskId);
            }
        }

        private ActivityLookUp _activityLookUp;
        public ActivityLookUp ActivityLookUp
        {
            get => _activityLookUp;
            set
            {
                if (Equals(_activityLookUp, value)) return;
                _activityLookUp = value;
                NotifyOfPropertyChange(() => ActivityLookUp);
            }
        }

        public bool IsTaskToLinkSelected => !SelectedExistedTaskId.IsEmptyOrNullId();

        /// <summary>
        /// Refuses an empty id and the task the item is already linked to, and logs a warning for
        /// each.
        /// </summary>
        public async Task LinkExistingClick()
        {
            if (SelectedExistedTaskId.IsEmptyOrNullId())
            {
                _logger.Warn("Trying to link item with empty task id.");
                return;
            }

            if (ItemLink.SubjectId == SelectedExistedTaskId)
            {
                _logger.Warn("Trying to link item with same task id.");
                return;
            }

            CurrentState = State.ShowExisted;
            // Points the details at the chosen task, stages the email and, if enabled, its
            // recipients, then writes the link before loading.
            TaskDetailsViewModel.Task = new Activity { Id = SelectedExistedTaskId.Value.ToStringId() };
            AddEmailMessageAsAttachment(ItemLink, SettingsManager.Current.ConvertToSettings.IncludeAttachmentsWhenLinking);

            if (SettingsManager.Current.ConvertToSettings.IncludeRecipientsWhenLinking)
            {
                TaskDetailsViewModel.TemplateTask = TaskDetailsViewModel.TemplateTask ?? new ActivityTemplate();
                TaskDetailsViewModel.TemplateTask.MemberEmails = ItemLink.GetRecipients().ToList();
            }
            ItemLink.LinkItemWithTaskId(SelectedExistedTaskId.Value);

            // The changed flag is taken after the staging above and restored after RefreshData, so
            // the staged attachments and recipients still count as unsaved once the task has
            // loaded.
            var wasChanged = TaskDetailsViewModel.IsDataChanged;

            await RefreshData();
            TaskDetailsViewModel.LoadDataChangedState(wasChanged);
        }

        /// <summary>
        /// The link is written after the save, because a new task gets its Id only from the submit.
        /// </summary>
        public async Task SaveClick()
        {
            await SubmitModelAsync();
            SelectedExistedTaskId = TaskDetailsViewModel.Task.Id.ToId();
            CurrentState = State.ShowExisted;
            ItemLink.LinkItemWithTaskId(TaskDetailsViewModel.Task.Id.ToId());
        }

        /// <summary>
        /// Allowed only in ShowExisted. After the link is removed, the details get a blank Activity
        /// with edits reset, and the pane returns to create-or-link.
        /// </summary>
        public void UnlinkClick()
        {
            if (CurrentState != State.ShowExisted)
                return;

            var id = TaskDetailsViewModel.Task.Id;
            ItemLink.UnlinkItemWithTaskId(id.ToId());
            TaskDetailsViewModel.Task = new Activity();
            TaskDetailsViewModel.ResetDataChanged();
            CurrentState = State.SelectAction;
        }


        /// <summary>
        /// Clears the details' notifications every time the model is bound.
        /// </summary>
        protected override void OnModelBind()
        {
            base.OnModelBind();
            TaskDetailsViewModel.Notificator.ClearAll();
        }


        /// <summary>
        /// A free license is checked before an unlicensed version; each adds its own notice and
        /// returns false, so only the first match is shown.
        /// </summary>
        protected bool CheckLicense()
        {
            if (_softwareService.LicenseService.License.IsFree)
            {
                Notificator.AddSpecialMessage(SpecialNotify.LicenseExpired);
                return false;
            }

            if (_softwareService.LicenseService.License.IsNotLicensedVersion)
            {
                Notificator.AddSpecialMessage(SpecialNotify.DataUnavailable);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Submits this view model first, then the task details, passing true to their submit.
        /// </summary>
        protected override async Task OnSubmitModelAsync()
        {
            await base.OnSubmitModelAsync();
            await TaskDetailsViewModel.SubmitModelAsync(true);
        }

        /// <summary>
        /// When a local Outlook task exists for the linked id it is opened in Outlook; otherwise
        /// the activity details are fetched through a new connection and published as
        /// ShowActivityEvent. The busy ticket covers the fetch, and a failure is only logged as a
        /// warning with the id.
        /// </summary>
        public async Task LinkClick()
        {
            var id = ItemLink?.SubjectId;

            if (id.IsEmptyOrNullId())
                return;

            var item = _outlookConnection.Tasks.Get(id.Value).FirstOrDefault();
            if (item != null)
            {
                item?.Display();
                return;
            }

            using (BusyWatcher.GetTicket())
            {
                var connection = await _conFunc();
                try
                {
                    var activity = await connection.Ui.GetActivityDetails(id.ToStringId() ?? "-1");
                    _eventAggregator.PublishOnCurrentThread(new ShowActivityEvent { Activity = activity.Activity });
                }
                catch (Exception ex)
                {
                    _logger.Warn(ex, $"An error while open activity #{id}.");
                }
            }
        }
    }
}
