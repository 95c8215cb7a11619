/*
 * Ribbon command handlers and state getters for an Outlook add-in's ribbon view model. They turn
 * clicks on folders and selected Outlook task items into three kinds of action: events published
 * to the rest of the add-in, browser pages opened through the URL service, or background lookups.
 * Handlers that need remote data do that work inside Task.Run and report back by publishing an
 * event, so the ribbon thread never waits. Shared fields such as the sync status, the find text
 * and the cached EasyCrm flag are read by the getters the ribbon calls when it refreshes its
 * buttons, labels and images.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Events;
using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Properties;
using Evtalix.Resrces;
using Evtalix.Services;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using NLog;
using Task = System.Threading.Tasks.Task;
using Evtalix.Model.Enums;

namespace Evtalix.Office.Outlook.Ui
{
    public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase,
      IHandle<SettingChanged<ClientSettings>>,
      IHandle<SyncServiceProgressInfo>,
      IHandle<ShowMyAssigneeFolderRequest>,
      IHandle<AppInitialized>
    {
        /// <summary>
        /// With no folder context, a plain project display request is published. Otherwise the
        /// folder's project is looked up in the background and its id is sent as ParentId.
        /// </summary>
        public void OlSyncProject_OnAction(IRibbonControl sender)
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OlNewProjectButton);

            // The `as` cast gives null both for a null sender and for a context that is not a
            // folder, and both cases take the branch below.
            var mapiFolder = sender?.Context as MAPIFolder;
            if (mapiFolder == null)
            {
                PublishEvent(new DisplayRequest(DisplayRequest.RequestType.Project));
                return;
            }

            Task.Run(async () =>
            {
                // If the folder maps to no project, the null-conditional leaves ParentId null
                // instead of throwing.
                var projectId = (await OlConnection.Store.TaskLocator.GetProject(mapiFolder.Wrap()))?.Id.ToNullableId();
                PublishEvent(new DisplayRequest(DisplayRequest.RequestType.Project) { ParentId = projectId });
            });
        }

        /// <summary>
        /// Unlike the new-project handler, this one does nothing without a folder context or when
        /// the folder maps to no project, because the edit request needs an existing id.
        /// </summary>
        public void OlEditProject_OnAction(IRibbonControl sender)
        {
            var mapiFolder = sender?.Context as MAPIFolder;
            if (mapiFolder == null)
            {
                return;
            }

            Task.Run(async () =>
            {
                var project = await OlConnection.Store.TaskLocator.GetProject(mapiFolder.Wrap());
                if (project == null)
                {
                    return;
                }
                // CurrentFolder carries a fresh wrapper of the same folder alongside the project
                // id.
                PublishEvent(new DisplayRequest(DisplayRequest.RequestType.ProjectEdit)
                {
                    Id = project.Id.ToId(),
                    CurrentFolder = mapiFolder.Wrap()
                });
            });
        }

        #region CopyMessage
        /// <summary>
        /// Items rejected by AddinItemsFilter, or whose task id is empty, are ignored without any
        /// message. Only linked tasks are opened.
        /// </summary>
        private void OpenTask(TaskItem taskItem)
        {
            if (!AddinItemsFilter.IsValidItem(taskItem))
            {
                return;
            }

            var task = new TaskAdapter(taskItem);
            if (task.TaskId.IsNotEmptyId())
            {
                _urlService.OpenTask(task.TaskId);
            }
        }
        /// <summary>
        /// Opens one page for each valid linked task in the active explorer selection. Returning
        /// from the lambda skips an item, acting as continue inside ForEach.
        /// </summary>
        private void OpenSelectedTask()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OlLinkToEpTaskSelectedButton);

            var sel = OlApplicationWrapper.GetActiveExplorerSelection();
            try
            {
                sel.TaskItems.ToList().ForEach(o =>
                {
                    if (!AddinItemsFilter.IsValidItem(o))
                    {
                        return;
                    }

                    var task = new TaskAdapter(o);
                    if (task.TaskId.IsNotEmptyId())
                    {
                        _urlService.OpenTask(task.TaskId);
                    }
                });
            }
            finally
            {
                // The selection wrapper is disposed in finally, so it is released even when
                // opening an item throws.
                sel?.Dispose();
            }
        }

        /// <summary>
        /// Uses the same filter check as OpenTask, but opens the task's project and requires a
        /// non-empty project id instead of a task id.
        /// </summary>
        private void OpenProject(TaskItem taskItem)
        {
            if (!AddinItemsFilter.IsValidItem(taskItem))
            {
                return;
            }

            var task = new TaskAdapter(taskItem);
            if (task.ProjectId.IsNotEmptyId())
            {
                _urlService.OpenProject(task.ProjectId);
            }
        }

        /// <summary>
        /// Opens the project that a valid task item belongs to, skipping items whose project id is
        /// empty.
        /// </summary>
        private void OpenTaskProject(TaskItem taskItem)
        {
            if (!AddinItemsFilter.IsValidItem(taskItem))
            {
                return;
            }

            var task = new TaskAdapter(taskItem);
            if (task.ProjectId.IsNotEmptyId())
            {
                _urlService.OpenProject(task.ProjectId);
            }
        }

        /// <summary>
        /// The project counterpart of OpenSelectedTask: it opens one project page for each valid
        /// selected item that has a project id.
        /// </summary>
        private void OpenSelectedProject()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OlLinkToEpProjectSelectedButton);

            var sel = OlApplicationWrapper.GetActiveExplorerSelection();
            try
            {
                sel.TaskItems.ToList().ForEach(o =>
                {
                    if (!AddinItemsFilter.IsValidItem(o))
                    {
                        return;
                    }

                    var task = new TaskAdapter(o);
                    if (task.ProjectId.IsNotEmptyId())
                    {
                        _urlService.OpenProject(task.ProjectId);
                    }
                });
            }
            finally
            {
                sel?.Dispose();
            }
        }

        /// <summary>
        /// The copy handlers only publish a CopyAndDisplayRequest carrying the raw ribbon context,
        /// and the event's handler decides what to copy. Here the request is built from
        /// TaskTypeID.Task cast to int, while the other two use the request's own RequestType
        /// values.
        /// </summary>
        private void CopyTaskToClipboard(object obj)
        {
            PublishEvent(new CopyAndDisplayRequest((int)TaskTypeID.Task)
            {
                Context = obj
            });
        }

        private void CopyProjectToClipboard(object obj)
        {
            PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
            {
                Context = obj
            });
        }

        private void CopyBrowserUrl(object obj)
        {
            PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Url)
            {
                Context = obj
            });
        }
        #endregion
        #region Settings

        /// <summary>
        /// Sync-all is offered only when product info exists and settings are present and
        /// configured. A null Settings returns false before IsNotConfigured is read.
        /// </summary>
        private bool GetCanSyncAll()
        {
            return ProductInfo.Current != null
              && Settings != null
              && !Settings.IsNotConfigured;
        }

        #endregion
        #region Add EasyProject Inline Edit
        /// <summary>
        /// Non-Redmine products always get false. The first call with no cached value starts a
        /// background read of the connection metadata and returns false at once. Once that read has
        /// set EasyCrmEnabled, later calls return the cached flag.
        /// </summary>
        private bool GetEasyCrmEnabled()
        {
            if (ProductInfo.Current == null || !ProductInfo.Current.IsRedmine)
            {
                return false;
            }

            if (EasyCrmEnabled.HasValue)
            {
                return EasyCrmEnabled.Value;
            }
            Task.Run(async () =>
            {
                var connection = await _connection();
                EasyCrmEnabled = connection.Metadata.EasyCRMSupported;
            });
            return false;
        }
        /// <summary>
        /// Awaitable form of the same refresh, for callers that need the flag set before they
        /// continue.
        /// </summary>
        private async Task UpdateEasyCrmEnabled()
        {
            var connection = await _connection();
            EasyCrmEnabled = connection.Metadata.EasyCRMSupported;
        }

        /// <summary>
        /// Only valid items with a non-empty task id are marked done. The remote call runs in the
        /// background, and its returned value is not observed here.
        /// </summary>
        private void MarkAsDone(TaskItem obj)
        {
            if (AddinItemsFilter.IsValidItem(obj))
            {
                var adapter = new TaskAdapter(obj);
                if (adapter.TaskId.IsNotEmptyId())
                {
                    Task.Run(async () =>
                    {
                        var connection = await _connection();
                        return connection.Ui.InlineEditData.MarkAsDone(adapter.Id);
                    });
                }
            }
        }
        #endregion

        #region SyncAll

        private void SyncAll()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OlAssignToSelectedItem);

            // Unconfigured settings open the settings UI instead of syncing.
            if (Settings.IsNotConfigured)
            {
                PublishEvent(new ShowSettingsEvent());
            }
            else
            {
                // Published on a background thread so the full resync handlers do not run on the
                // ribbon's thread.
                EventAggregator.PublishOnBackgroundThread(new FullReSyncRequest());
            }
        }

        #endregion

        private void OlResetDataStorage()
        {
            // Only Yes proceeds. No and Cancel both leave the store untouched, and telemetry is
            // tracked only for a confirmed reset.
            if (_messageService.Show(OlResx.ConfirmationBoxViewModel_ResetDataStorage, "", MessageButton.YesNoCancel, MessageImage.Warning) == MessageResult.Yes)
            {
                EvtalixApplication.Telemetry.TrackPageView(Evtalix.Framework.TelemetryViews.OlResetDataStorage);
                PublishEvent(new ResetStoreRequest());
            }
        }

        private void OlResetFolderViews()
        {
            // Same confirmation rule as the store reset: folder views are reset and tracked only
            // on Yes.
            if (_messageService.Show(OlResx.ConfirmationBoxViewModel_ResetFolderViews, "", MessageButton.YesNoCancel, MessageImage.Warning) == MessageResult.Yes)
            {
                EvtalixApplication.Telemetry.TrackPageView(Evtalix.Framework.TelemetryViews.OlResetFolderViewsButton);
                PublishEvent(new ResetFolderViewsRequest());
            }
        }

        #region Sync Status
        private bool GetIsSyncButtonEnabled()
        {
            // A null OlApplicationWrapper gives a null selection, which disables the button. A
            // real selection is disposed by the using block after its items are checked.
            using (var sel = OlApplicationWrapper?.GetActiveExplorerSelection())
            {
                return sel != null ? IsDataStoreContextItems(sel.Items) : false;
            }
        }

        private Bitmap GetSyncStatusImage()
        {
            // Syncing and Synced have their own images. Every other status, including any value
            // not listed, shows the failed image.
            switch (_sync)
            {
                case SyncStatus.Syncing:
                    return (Bitmap)OlResx.ResourceManager.GetObject("refresh_32x32");
                case SyncStatus.Synced:
                    return (Bitmap)OlResx.ResourceManager.GetObject("sync_completed_32x32");
                default:
                    return (Bitmap)OlResx.ResourceManager.GetObject("sync_failed_32x32");
            }
        }

        private string GetLabelText()
        {
            switch (_sync)
            {
                case SyncStatus.Syncing:
                    // While syncing, the subject of the item in progress replaces the generic
                    // syncing label whenever it is set.
                    return _syncSubject ?? GetLabelText(OlResx.Sync_Syncing);
                case SyncStatus.Synced:
                    return GetLabelText(OlResx.Sync_Synced);
                default:
                    return GetLabelText("Sync_Failed");
            }
        }
        #endregion


        #region FindFolder
        /// <summary>
        /// A request for the same text as the search already running is ignored. The search first
        /// looks for a local Outlook item by id and displays it if found. Otherwise it checks the
        /// connection's activity-name cache: a miss shows a warning box, and a hit loads the
        /// activity details and publishes ShowActivityEvent. Every exit path calls CleanFindById.
        /// </summary>
        private void DoFind()
        {
            if (_findTask != null && _findText == _findingText)
            {
                return;
            }

            EvtalixApplication.Telemetry.TrackPageView((TelemetryViews.OlQuickFindPage));

            _logger.DoWithWaitCursor(() =>
            {
                // Records the text the running task searches for, which the duplicate check above
                // compares against.
                _findingText = _findText;
                _findTask = Task.Run(async () =>
                {
                    var projectAdapter = OlConnection.Tasks.Get(_findText.ToId())?.FirstOrDefault();
                    if (projectAdapter != null)
                    {
                        projectAdapter.Display();
                        CleanFindById();
                        return;
                    }

                    var connection = await _connection();
                    var taskFromCache = await connection.Cache.ActivityNames.TryGetById(_findText);
                    // A cache entry with an empty id counts as not found, just like a missing
                    // entry.
                    if (taskFromCache == null || taskFromCache.Id.IsEmptyId())
                    {
                        MessageBox.Show(string.Format(OlResx.DisplayRequest_NotFoundById, _findText), OlResx.DisplayRequest_NotFoundById_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                        CleanFindById();
                        return;
                    }
                    connection = await _connection();

                    var activity = (await connection.Ui.GetActivityDetails(taskFromCache.Id));
                    PublishEvent(new ShowActivityEvent() { Activity = activity.Activity });
                    CleanFindById();
                });
                // The menu is invalidated right after the search starts so it reflects the running
                // search. It is invalidated again in the continuation, after _findTask and
                // _findingText are cleared.
                InvalidateFolderContextMenu();
                _findTask.ContinueWith(o =>
                {
                    _findTask = null;
                    _findingText = null;
                    InvalidateFolderContextMenu();
                });
            });
        }

        // ReSharper disable once UnusedMember.Local
        private void DoFindAsync()
        {
            // Runs the same search as DoFind, but without the duplicate check, the telemetry call
            // or the wait cursor.
            _findingText = _findText;
            _findTask = Task.Run(async () =>
            {
                var projectAdapter = OlConnection.Tasks.Get(_findText.ToId())?.FirstOrDefault();
                if (projectAdapter != null)
                {
                    projectAdapter.Display();
                    CleanFindById();
                    return;
                }

                var connection = await _connection();
                var taskFromCache = await connection.Cache.ActivityNames.TryGetById(_findText);
                if (taskFromCache == null || taskFromCache.Id.IsEmptyId())
                {
                    MessageBox.Show(string.Format(OlResx.DisplayRequest_NotFoundById, _findText), OlResx.DisplayRequest_NotFoundById_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                    CleanFindById();
                    return;
                }
                connection = await _connection();

                var activity = (await connection.Ui.GetActivityDetails(taskFromCache.Id));
                PublishEvent(new ShowActivityEvent() { Activity = activity.Activity });
                CleanFindById();
            });
            InvalidateFolderContextMenu();
            // The continuation runs whether the search completes or faults, so the find state is
            // always reset for the next request.
            _findTask.ContinueWith(o =>
            {
                _findTask = null;
                _findingText = null;
                InvalidateFolderContextMenu();
            });
        }

        #endregion
    }
}
