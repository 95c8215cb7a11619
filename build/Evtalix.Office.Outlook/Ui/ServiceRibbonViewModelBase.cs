/*
 * Ribbon and context-menu callbacks for the Outlook add-in, with each handler reading the clicked
 * control's context or the active explorer selection. Most handlers record a telemetry page view
 * and then publish a request event, such as display, copy-and-display or reset, for other parts of
 * the add-in to handle. Some handlers open tasks or projects through the URL service instead. The
 * Can* helpers supply enabled and visible states, and the sync helpers choose the status icon and
 * label from the current sync state. The find-by-id flow and the CRM flag keep state in fields, so
 * concurrent ribbon calls see those shared values.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Events;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Properties;
using Evtalix.Services;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using DevExpress.Xpf.Grid;
using Evtalix.EasyProjects.Ui.Events;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Evtalix.Model;
using Task = System.Threading.Tasks.Task;
using Evtalix.Model.Enums;

namespace Evtalix.Office.Outlook.Ui
{
    public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase, 
        IHandle<SettingChanged<ClientSettings>>,
        IHandle,IHandle<SyncServiceProgressInfo>,
        IHandle<ShowMyAssigneeFolderRequest>,
        IHandle<AppInitialized>
    {

        /// <summary>
        /// With no folder context, for example when invoked from the main ribbon, a root-level
        /// project form is requested. With a folder, the project it maps to becomes the parent.
        /// </summary>
        public void CreateProjectV2(IRibbonControl sender)
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.CreateProjectRootExplorer);
            var mapiFolder =
                sender?.Context as MAPIFolder;
            if (mapiFolder == null)
            {
                PublishEvent(new DisplayRequest(DisplayRequest.RequestType.Project));
            }
            else
            {
                // The project lookup is asynchronous, so it runs on a pool thread and the callback
                // returns at once. If the folder maps to no project, ParentId stays null and a
                // root-level project is requested.
                Task.Run(
                    async () =>
                    {
                        var project = await OlConnection.Store.TaskLocator.GetProject(mapiFolder.Wrap());
                        PublishEvent(new DisplayRequest(DisplayRequest.RequestType.Project)
                        {
                            ParentId = project?.Id.ToId()
                        });
                    });
            }
        }

        /// <summary>
        /// Does nothing unless the context is a folder that resolves to a project. The event
        /// carries both the project id and the wrapped folder, so the editor knows which folder it
        /// came from.
        /// </summary>
        public void EditProject(IRibbonControl sender)
        {
            var mapiFolder = sender?.Context as MAPIFolder;
            if (mapiFolder == null)
                return;

            Task.Run(
                async () =>
                {
                    var project = await OlConnection.Store.TaskLocator.GetProject(mapiFolder.Wrap());
                    if (project != null)
                    {
                        PublishEvent(new DisplayRequest(DisplayRequest.RequestType.ProjectEdit)
                        {
                            Id = project.Id.ToId(),
                            CurrentFolder = mapiFolder.Wrap()
                        });
                    }
                });
        }

        /// <summary>
        /// Title and message are copied from the current item. Mail bodies are taken from HTML with
        /// the markup stripped, while task bodies are used as plain text. Any other item type
        /// publishes nothing.
        /// </summary>
        public void CreateProjectFromItem(IRibbonControl sender)
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.CreateProjectFromItem);
            var item = GetCurrentItem(sender);

            var mail = item as MailItem;
            if (mail != null)
            {
                PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                {
                    Title = mail.Subject,
                    Message = HtmlRemoval.CleanupHtml(mail.HTMLBody),
                    Context = mail
                });
            }

            var task = item as TaskItem;
            if (task != null)
            {
                PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                {
                    Title = task.Subject,
                    Message = task.Body,
                    Context = task
                });
            }
        }

        /// <summary>
        /// Publishes one copy-and-display request per item in the active explorer selection, each
        /// with the given numeric task type. An empty selection publishes nothing, but the
        /// telemetry view is still recorded.
        /// </summary>
        private void CreateFromActiveSelection(int taskType)
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.CreateFromSelection);
            // The selection wrapper is disposed when the loop ends, so events must be published
            // inside this block.
            using (var selection = OlApplicationWrapper.GetActiveExplorerSelection())
            {
                foreach (var item in selection.Items)
                {
                    PublishEvent(new CopyAndDisplayRequest(taskType)
                    {
                        Context = item
                    });
                }
            }
        }

        /// <summary>
        /// The page view is tracked before the selection check, so it is counted even when nothing
        /// opens. Selected items that are not task items are ignored by OfType.
        /// </summary>
        public void OpenTasksFromContext(IRibbonControl sender)
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.ShowTaskFromContextMenu);
            // The cast yields null when the context menu was not raised over a selection, and the
            // guard then makes the call a no-op.
            var selection = sender.Context as Selection;
            if (selection != null && selection.Count >= 1)
            {
                // The selection is materialised with ToList before iterating, so each open runs
                // against a fixed snapshot of the selection.
                selection.OfType<TaskItem>().ToList().ForEach(OpenTaskInFullDetailsView);
            }
        }

        public void OpenProjectsFromContext(IRibbonControl sender)
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.ShowTaskFromRibbon);
            var selection = sender.Context as Selection;
            if (selection != null && selection.Count >= 1)
            {
                selection.OfType<TaskItem>().ToList().ForEach(OpenProjectInFullDetailsView);
            }
        }

        /// <summary>
        /// Every selected object is passed on, not just tasks, so mail and other items can seed a
        /// new task. Telemetry is recorded only when the selection is non-empty.
        /// </summary>
        public void CreateTaskFromContext(IRibbonControl sender)
        {
            var selection = sender.Context as Selection;
            if (selection != null && selection.Count >= 1)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.CreateFromSelection);
                selection.OfType<object>().ToList().ForEach(o =>
                    PublishEvent(new CopyAndDisplayRequest((int)TaskTypeID.Task)
                    {
                        Context = o
                    }));
            }
        }

        /// <summary>
        /// Same flow as CreateTaskFromContext, but the requests carry the Issue task type.
        /// </summary>
        public void CreateIssueFromContext(IRibbonControl sender)
        {
            var selection = sender.Context as Selection;
            if (selection != null && selection.Count >= 1)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.CreateFromSelection);
                selection.OfType<object>().ToList().ForEach(o =>
                    PublishEvent(new CopyAndDisplayRequest((int)TaskTypeID.Issue)
                    {
                        Context = o
                    }));
            }
        }

        /// <summary>
        /// Same flow as CreateTaskFromContext, but the requests carry the Request task type.
        /// </summary>
        public void CreateRequestFromContext(IRibbonControl sender)
        {
            var selection = sender.Context as Selection;
            if (selection != null && selection.Count >= 1)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.CreateFromSelection);
                selection.OfType<object>().ToList().ForEach(o =>
                    PublishEvent(new CopyAndDisplayRequest((int)TaskTypeID.Request)
                    {
                        Context = o
                    }));
            }
        }

        /// <summary>
        /// Task items are published before mail items, so a mixed selection of two tasks and one
        /// mail gives three message events in that order. Mail uses the plain Body here, not the
        /// cleaned HTML body.
        /// </summary>
        public void CopyMessageFromContext(IRibbonControl sender)
        {
            var selection = sender.Context as Selection;
            if (selection != null && selection.Count >= 1)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.CopyMessageFromSelection);
                foreach (var task in selection.OfType<TaskItem>())
                {
                    PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Message)
                    {
                        Message = task.Body
                    });
                }

                foreach (var mail in selection.OfType<MailItem>())
                {
                    PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Message)
                    {
                        Message = mail.Body
                    });
                }
            }
        }

        /// <summary>
        /// The checks short-circuit, so the task adapter is only built for an item that exists and
        /// passes the add-in filter. The result is true only when that item carries a non-empty
        /// task id.
        /// </summary>
        public bool CanOpenTask(IRibbonControl control)
        {
            var item = GetCurrentItem(control);
            return item != null && AddinItemsFilter.IsValidItem(item) && GetTaskAdapter(control).TaskId.IsNotEmptyId();
        }

        /// <summary>
        /// Like CanOpenTask, but it does not require the item to be linked to a task id.
        /// </summary>
        public bool IsValidCurrentItem(IRibbonControl control)
        {
            var item = GetCurrentItem(control);
            return item != null && AddinItemsFilter.IsValidItem(item);
        }

        /// <summary>
        /// Items that fail the filter or have an empty task id are skipped without feedback. The
        /// task key is passed along with the id when opening.
        /// </summary>
        private void OpenTaskInFullDetailsView(TaskItem o)
        {
            if (AddinItemsFilter.IsValidItem(o))
            {
                var adapter = new TaskAdapter(o);
                if (adapter.TaskId.IsNotEmptyId())
                {
                    _urlService.OpenTask(adapter.TaskId, adapter.TaskKey);
                }
            }
        }

        private void OpenSelectedTasksInFullDetailsView()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.ShowTaskFromRibbon);
            using (var selection = OlApplicationWrapper.GetActiveExplorerSelection())
            {
                selection.TaskItems.ToList().ForEach(o =>
                {
                    if (AddinItemsFilter.IsValidItem(o))
                    {
                        var adapter = new TaskAdapter(o);
                        // This opens each selected item's task, and
                        // items with no task id are skipped.
                        if (adapter.TaskId.IsNotEmptyId())
                        {
                            _urlService.OpenTask(adapter.TaskId, adapter.TaskKey);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Opens the item's project rather than its task, but still passes the task key. Items with
        /// an empty project id are skipped.
        /// </summary>
        private void OpenProjectInFullDetailsView(TaskItem o)
        {
            if (AddinItemsFilter.IsValidItem(o))
            {
                var adapter = new TaskAdapter(o);
                if (adapter.ProjectId.IsNotEmptyId())
                {
                    _urlService.OpenProject(adapter.ProjectId, adapter.TaskKey);
                }
            }
        }

        /// <summary>
        /// Returns false when no product is active, when settings are absent, or when they are not
        /// yet configured.
        /// </summary>
        private bool CanShowDashboard()
        {
            return ProductInfo.Current != null && Settings != null && !Settings.IsNotConfigured;
        }

        /// <summary>
        /// Caches whether the connection supports the CRM features. Null means the value has not
        /// been fetched yet.
        /// </summary>
        private bool? EasyCrmEnabled = default(bool?);

        /// <summary>
        /// Non-Redmine products always return false. On the first call the flag is still null, so
        /// this starts a background fetch and returns false. Later calls return the cached value
        /// once the fetch has stored it.
        /// </summary>
        private bool CanAssignTaskTo()
        {
            
            if (ProductInfo.Current == null || !ProductInfo.Current.IsRedmine)
                return false;
            if (EasyCrmEnabled.HasValue)
                return EasyCrmEnabled.Value;
            Task.Run(async () =>
            {
                var connection = await _connection();
                EasyCrmEnabled = connection.Metadata.EasyCRMSupported;
            });
            return false;
        }

        /// <summary>
        /// Fetches the flag unconditionally and overwrites the cache, so a later CanAssignTaskTo
        /// sees the current connection's value.
        /// </summary>
        private async Task RefrestCrmEnabled()
        {
            var connection = await _connection();
            EasyCrmEnabled = connection.Metadata.EasyCRMSupported;
        }

        /// <summary>
        /// Only an explicit Yes publishes the reset. No, Cancel or closing the box does nothing,
        /// and telemetry is recorded only after confirmation.
        /// </summary>
        private void OnResetDataStorage()
        {
            if (_messageService.Show(
                    OlResx.ConfirmationBoxViewModel_ResetDataStorage,
                    string.Empty,
                    MessageButton.YesNoCancel,
                    MessageImage.Warning) == MessageResult.Yes)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.ResetDataCacheFolder);
                PublishEvent(new ResetStoreRequest());
            }
        }

        /// <summary>
        /// Same confirmation rule as OnResetDataStorage, but this one publishes a folder-views
        /// reset.
        /// </summary>
        private void OnResetFolderViews()
        {
            if (_messageService.Show(
                    OlResx.ConfirmationBoxViewModel_ResetFolderViews,
                    string.Empty,
                    MessageButton.YesNoCancel,
                    MessageImage.Warning) == MessageResult.Yes)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.ResetFolderViews);
                PublishEvent(new ResetFolderViewsRequest());
            }
        }

        /// <summary>
        /// When the wrapper is null, the null-conditional gives a null selection. A using block
        /// accepts null, and the method then returns false.
        /// </summary>
        private bool CanReset()
        {
            using (var selection = OlApplicationWrapper?.GetActiveExplorerSelection())
            {
                if (selection != null && IsDataStoreContextItems(selection.Items))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Any status other than Syncing or Synced, including failure or an uninitialised value,
        /// falls back to the failed icon.
        /// </summary>
        private Bitmap GetSyncImage()
        {
            var resources = OlResx.ResourceManager;

            switch (_sync)
            {
                case SyncStatus.Syncing: return (Bitmap)resources.GetObject("refresh_32x32");
                case SyncStatus.Synced: return (Bitmap)resources.GetObject("sync_completed_32x32");
                default: return (Bitmap)resources.GetObject("sync_failed_32x32");
            }
        }

        /// <summary>
        /// While syncing, the current sync subject is shown when one is set; otherwise the generic
        /// syncing text is used. Other states fall back the same way as GetSyncImage.
        /// </summary>
        private string GetLabel()
        {
            switch (_sync)
            {
                case SyncStatus.Syncing: return _syncSubject ?? GetLabelText("Sync_Syncing");
                case SyncStatus.Synced: return GetLabelText("Sync_Synced");
                default: return GetLabelText("Sync_Failed");
            }
        }

        /// <summary>
        /// Blocks the calling thread for one second before switching the ribbon to the add-in tab.
        /// </summary>
        private void ActivateAddinTab()
        {
            Thread.Sleep(1000);
            RibbonUi.ActivateTab("AddinTab");
        }

        /// <summary>
        /// True only when an active explorer exists, has a panes manager attached, and that pane is
        /// visible. Any missing link in the chain yields false.
        /// </summary>
        private bool CanShowFolderView()
        {
            var explorer = OlApplicationWrapper?.GetActiveExplorer().Wrap();
            if (explorer == null)
                return false;

            return ExplorerAttacher?.GetExplorerAttached<CustomPanesManager>(explorer)?.Pane?.IsVisible == true;
        }

        /// <summary>
        /// Looks up a numeric id typed in the ribbon box. It tries the local store first, then the
        /// server cache, and finally publishes a show-activity event with the fetched details.
        /// Non-numeric text just clears the box.
        /// </summary>
        private void DisplaySelected()
        {
            // Repeating a search for the same text while one is already running is ignored. A
            // different text starts a new lookup and replaces _findTask.
            if (_findTask != null && _findText == _findingText)
            {
                return;
            }

            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.CreateShowActivityRibbon);
            // For example, "42" parses to 42 and is searched, while "abc" or an empty box goes
            // straight to clearing.
            if (!int.TryParse(_findText, out var findNum))
            {
                CleanFindById();
            }
            else
            {
                // _findingText records the text being searched so the duplicate guard above can
                // compare against it.
                _logger.DoWithWaitCursor(() =>
                {
                    _findingText = _findText;
                    _findTask = Task.Run(async () =>
                    {
                        // A local store hit is opened directly in Outlook, and the server is not
                        // contacted.
                        var taskFromStore = OlConnection.Tasks.Get(findNum)?.FirstOrDefault();
                        if (taskFromStore != null)
                        {
                            taskFromStore.Display();
                            CleanFindById();
                            return;
                        }

                        var taskFromCache = await (await _connection()).Cache.ActivityNames.TryGetById(findNum.ToStringId());
                        // A missing or empty-id cache entry shows a not-found message that
                        // includes the typed text. That text is read from the field when the
                        // message is built, not from a copy taken earlier.
                        if (taskFromCache == null || taskFromCache.Id.IsEmptyId())
                        {
                            MessageBox.Show(
                                string.Format(OlResx.DisplayRequest_NotFoundById,
                                    _findText),
                                OlResx.DisplayRequest_NotFoundById_Title,
                                MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                            CleanFindById();
                            return;
                        }

                        var result = await (await _connection()).Ui.GetActivityDetails(taskFromCache.Id);
                        

                        PublishEvent(
                            new ShowActivityEvent
                            {
                                Activity = result.Activity
                            });
                        CleanFindById();
                    });

                    // Refreshing the menu right after starting the task, and again in the
                    // continuation, lets the ribbon reflect the busy and idle states.
                    InvalidateFolderContextMenu();
                    // The continuation runs however the lookup ends, including on an exception, so
                    // the guard fields are always reset.
                    _findTask.ContinueWith(o =>
                    {
                        _findTask = null;
                        _findingText = null;
                        InvalidateFolderContextMenu();
                    });
                });
            }


        }

        private void FindByIdResult(Task obj)
        {
            _findTask = null;
            _findingText = null;
            InvalidateFolderContextMenu();
        }

        /// <summary>
        /// Unconfigured settings open the settings view instead of syncing. Otherwise the
        /// project-name and visible-project caches are invalidated first, so the full resync that
        /// follows reloads them. The method is async void, so a failure here is not seen by the
        /// caller.
        /// </summary>
        private async void OnRefreshAllFolders()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.UpdateAllFolders);
            if (Settings.IsNotConfigured)
            {
                PublishEvent(new ShowSettingsEvent());
            }
            else
            {
                await (await _connection()).Cache.ProjectsNames.InvalidateCache();
                await (await _connection()).Cache.VisibleProjectsNames.InvalidateCache();
               
                EventAggregator.PublishOnBackgroundThread(new FullReSyncRequest());
            }
        }
    }
}
