using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using Evtalix.Framework.Core;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Events;
using Evtalix.Model;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Services;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Task = System.Threading.Tasks.Task;
using Evtalix.Model.Enums;

namespace Evtalix.Office.Outlook.Ui
{
    /// <summary>
    /// The state the ribbon's pieces share: the services the container sets on it (property
    /// injection), the sync status its sync button shows, the find in progress, the menu patterns,
    /// and the callbacks the toolbars and the ribbon's buttons call by name.
    /// </summary>
    public abstract partial class ServiceRibbonViewModelBase
    {
        /// <summary>
        /// Shown by the sync button: Synced, Syncing (with _syncSubject) or anything else, failed.
        /// </summary>
        protected enum SyncStatus
        {
            Synced,
            Syncing,
            Failed
        }

        private SyncStatus _sync;
        private string _syncSubject;

        /// <summary>
        /// The find by id in progress and the text it looks for; the find controls are disabled
        /// while it runs.
        /// </summary>
        private Task _findTask;
        private string _findingText;

        private bool _isLoginTabVisible;
        private SyncStatusBar _statusBar;

        #region Services (set by the container)

        /// <summary>
        /// The add-in's store and repositories.
        /// </summary>
        public OutlookConnection OlConnection { get; set; }

        public OlApplicationWrapper OlApplicationWrapper { get; set; }

        /// <summary>
        /// The per-explorer parts (the linked-task pane manager).
        /// </summary>
        public ExplorerAttacher ExplorerAttacher { get; set; }

        public ISettingsProvider SettingsManager { get; set; }

        /// <summary>
        /// The connection to the service.
        /// </summary>
        public Func<Task<IConnection>> _connection { set; protected get; }

        public IMessageService _messageService { set; protected get; }

        #endregion

        /// <summary>
        /// The client settings in use (null until the settings provider is set).
        /// </summary>
        protected ClientSettings Settings => SettingsManager?.LoadSettings<ClientSettings>(nameof(Settings));

        /// <summary>
        /// Control ids (context menus, the ribbon tab) and the patterns that decide whether each is
        /// visible for its context; InitPatternMap fills it.
        /// </summary>
        protected Dictionary<string, Predicate<MenuContext>> PatternMap { get; } = new Dictionary<string, Predicate<MenuContext>>();

        /// <summary>
        /// Ribbon callback (getVisible): a control InitPatternMap maps to a pattern is visible when
        /// the pattern holds for its context; other controls are always visible.
        /// </summary>
        public bool GetVisible(IRibbonControl control)
        {
            if (PatternMap.Count == 0)
            {
                InitPatternMap(RibbonUi);
            }

            return !PatternMap.TryGetValue(control.Id, out var pattern) || pattern(new MenuContext(control));
        }

        /// <summary>
        /// The Outlook item a control is for: the item of its inspector, the first selected item
        /// of its explorer or selection, else its context itself (the item of a context menu).
        /// </summary>
        protected object GetCurrentItem(IRibbonControl control)
        {
            switch (control?.Context)
            {
                case Inspector inspector:
                    return inspector.CurrentItem;
                case Explorer explorer:
                    return explorer.Selection.Cast<object>().FirstOrDefault();
                case Selection selection:
                    return selection.Cast<object>().FirstOrDefault();
                default:
                    return control?.Context;
            }
        }

        /// <summary>
        /// The task the control is for, or null when its item is no task. A plain Outlook task
        /// gives an adapter whose add-in fields read empty (no project, no id); callers that want
        /// the add-in's tasks only ask AddinItemsFilter.IsValidItem first.
        /// </summary>
        protected TaskAdapter GetTaskAdapter(IRibbonControl control)
        {
            return GetCurrentItem(control) is TaskItem item ? new TaskAdapter(item) : null;
        }

        /// <summary>
        /// The context menu of the item list's column headers, which comes with its table view.
        /// </summary>
        private static bool IsOutlookColumnListPattern(MenuContext context)
        {
            return context.Context is Microsoft.Office.Interop.Outlook.View;
        }

        private static bool IsServiceIssueState(SyncStatus state)
        {
            return state == SyncStatus.Failed;
        }

        #region Sync status

        /// <summary>
        /// Where the sync progress goes (a status bar in the first version of the ribbon): the
        /// sync button's label and image, refreshed by UpdateRibbon.
        /// </summary>
        private SyncStatusBar StatusBarAdapter => _statusBar ?? (_statusBar = new SyncStatusBar(this));

        private class SyncStatusBar
        {
            private readonly ServiceRibbonViewModelBase _ribbon;

            public SyncStatusBar(ServiceRibbonViewModelBase ribbon)
            {
                _ribbon = ribbon;
            }

            public string NotificationPanelTitle
            {
                set
                {
                    _ribbon._syncSubject = value;
                    _ribbon.RefreshSyncButton();
                }
            }

            public int ProgressRangeValue { get; set; }

            public int ProgressValue { get; set; }

            public void ShowProgressPanel()
            {
                _ribbon._sync = SyncStatus.Syncing;
                _ribbon.RefreshSyncButton();
            }

            public void HideProgressPanel()
            {
                _ribbon._sync = SyncStatus.Synced;
                _ribbon.RefreshSyncButton();
            }
        }

        /// <summary>
        /// Until Office has loaded the ribbon there is nothing to refresh.
        /// </summary>
        private void RefreshSyncButton()
        {
            if (RibbonUi != null)
            {
                UpdateRibbon();
            }
        }

        #endregion

        #region The Redmine ribbon's tabs

        protected bool IsLoginTabVisible
        {
            get => _isLoginTabVisible;
            set
            {
                _isLoginTabVisible = value;
                InvalidateFolderContextMenu();
            }
        }

        /// <summary>
        /// The selection in the add-in's store changed: the menus are asked again.
        /// </summary>
        private void DataStoreSelectionChanged(object sender)
        {
            InvalidateFolderContextMenu();
        }

        /// <summary>
        /// Lays out a tab (or group) of the ribbon again: Office asks for its controls anew.
        /// </summary>
        private void AdjustRibbonLayout(IRibbonControl sender, string controlId)
        {
            RibbonUi?.InvalidateControl(controlId);
        }

        #endregion

        #region Panes

        /// <summary>
        /// The linked-task pane manager of the control's explorer, else of the active one.
        /// </summary>
        private CustomPanesManager GetPanesManager(IRibbonControl control)
        {
            var explorer = (control?.Context as Explorer)?.Wrap() ?? OlApplicationWrapper?.GetActiveExplorer().Wrap();
            return ExplorerAttacher?.GetExplorerAttached<CustomPanesManager>(explorer);
        }

        /// <summary>
        /// A pane button (open) opens or closes the linked-task pane; of the pane options
        /// (PanesSettings, by the control's tag) only ShowLinkedTaskPane shows or hides it, the others
        /// take effect as the pane reads its settings again.
        /// </summary>
        private void ExecutePanesCommand(IRibbonControl sender, bool pressed, bool open)
        {
            if (!open && sender.Tag != nameof(PanesSettings.ShowLinkedTaskPane))
            {
                return;
            }

            var manager = GetPanesManager(sender);
            if (pressed)
            {
                manager?.Open();
            }
            else
            {
                manager?.Close();
            }
        }

        /// <summary>
        /// The pane of the active explorer (the add-in has one pane, the linked-task pane, whatever
        /// the tag).
        /// </summary>
        private CustomPane GetCustomTaskPane(string tag)
        {
            return GetPanesManager(null)?.Pane;
        }

        #endregion

        #region Callbacks of the toolbars and buttons

        /// <summary>
        /// Opens the service's site in the browser.
        /// </summary>
        public void OpenEpSite(IRibbonControl control)
        {
            _urlService.OpenHome();
        }

        /// <summary>
        /// Syncs now (the toolbars' and the ribbon's Sync).
        /// </summary>
        public void Pull(IRibbonControl control)
        {
            SyncData();
        }

        public void OpenSettings(IRibbonControl control)
        {
            PublishEvent(new ShowSettingsEvent());
        }

        public void OpenHelpSite(IRibbonControl control)
        {
            PublishEvent(new ShowPageEvent { Link = ProductLinks.ProductHelpLink });
        }

        public void ResetDataStorage(IRibbonControl control)
        {
            OnResetDataStorage();
        }

        public void ResetFolderViews(IRibbonControl control)
        {
            OnResetFolderViews();
        }

        public void RefreshAllFolders(IRibbonControl control)
        {
            OnRefreshAllFolders();
        }

        public void CreateNewProject(IRibbonControl control)
        {
            PublishEvent(new DisplayRequest(DisplayRequest.RequestType.Project));
        }

        public void CreateNewTask(IRibbonControl control)
        {
            PublishEvent(new DisplayRequest((int)TaskTypeID.Task));
        }

        public void CreateNewIssue(IRibbonControl control)
        {
            PublishEvent(new DisplayRequest((int)TaskTypeID.Issue));
        }

        public void CreateNewRequest(IRibbonControl control)
        {
            PublishEvent(new DisplayRequest((int)TaskTypeID.Request));
        }

        /// <summary>
        /// Converts the items selected in the active explorer into a new project.
        /// </summary>
        public void CopyNewProject(IRibbonControl control)
        {
            CopyTextAndNewProject();
        }

        public void CopyNewTask(IRibbonControl control)
        {
            CreateFromActiveSelection((int)TaskTypeID.Task);
        }

        public void CopyNewIssue(IRibbonControl control)
        {
            CreateFromActiveSelection((int)TaskTypeID.Issue);
        }

        public void CopyNewRequest(IRibbonControl control)
        {
            CreateFromActiveSelection((int)TaskTypeID.Request);
        }

        /// <summary>
        /// Converts the items selected in the active explorer into a new CRM case.
        /// </summary>
        public void CopyNewCase(IRibbonControl control)
        {
            CopyTextAndNewCase();
        }

        /// <summary>
        /// The sync button's label and image (getLabel, getImage of buttonSyncLabel, which
        /// UpdateRibbon refreshes): synced, syncing (what is being synced) or failed.
        /// </summary>
        public string GetSyncLabel(IRibbonControl control)
        {
            return GetLabel();
        }

        public Bitmap GetSyncImage(IRibbonControl control)
        {
            return GetSyncImage();
        }

        #endregion
    }
}
