/*
 * Private helpers for the Outlook ribbon view model. Confirmed reset actions, project-cache
 * invalidation and full resync are each triggered by publishing an event. The sync badge image and
 * tooltip are chosen from the current `_sync` status. The explorer selection can be checked for
 * data-store items. Find-by-id runs its lookup on a background task, using `_findTask` and
 * `_findingText` to avoid repeating a search already in progress and clearing both when it ends.
 */
namespace Evtalix.Office.Outlook.Ui
{
    using Evtalix.EasyProjects.Ui.Events;
    using Evtalix.Framework;
    using Evtalix.Framework.Events;
    using Evtalix.Framework.Extensions;
    using Evtalix.Framework.Settings;
    using Evtalix.Framework.Ui.Events;
    using Evtalix.Model;
    using Evtalix.Office.Common;
    using Evtalix.Office.Outlook.Adapters;
    using Evtalix.Office.Outlook.Events;
    using Evtalix.Office.Outlook.Properties;
    using Evtalix.Services;
    using Caliburn.Micro;
    using Caliburn.Micro.Extras;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Outlook;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Exception = System.Exception;
    using MessageBox = System.Windows.MessageBox;
    using TaskItem = Microsoft.Office.Interop.Outlook.TaskItem;
    using Task = System.Threading.Tasks.Task;

    public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase,
        IHandle<SettingChanged<ClientSettings>>,
        IHandle<SyncServiceProgressInfo>,
        IHandle<ShowMyAssigneeFolderRequest>,
        IHandle<AppInitialized>
    {
        /// <summary>
        /// Awaits a connection from the `_connection` delegate, so the EasyCRM flag is set only
        /// once connection metadata is available.
        /// </summary>
        private async Task CheckVersion()
        {
            var evtalixConnection = await _connection();
            EasyCrmEnabled = evtalixConnection.Metadata.EasyCRMSupported;
        }

        private void DoResetDataStorage()
        {
            // Only a Yes answer resets storage; No and Cancel both leave it untouched, and
            // telemetry records only the confirmed case.
            if (_messageService.Show(OlResx.ConfirmationBoxViewModel_ResetDataStorage, "",
                    MessageButton.YesNoCancel, MessageImage.Warning) == MessageResult.Yes)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.ResetStoreYes);
                PublishEvent(new ResetStoreRequest());
            }
        }

        private void DoResetFolderViews()
        {
            // Uses the same Yes-only confirmation as the storage reset, but publishes a
            // folder-views reset instead.
            if (_messageService.Show(OlResx.ConfirmationBoxViewModel_ResetFolderViews, "",
                    MessageButton.YesNoCancel, MessageImage.Warning) == MessageResult.Yes)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.ResetFolderViewsYes);
                PublishEvent(new ResetFolderViewsRequest());
            }
        }

        private bool IsInTasks()
        {
            // With no wrapper or no selection this returns false; the selection is disposed when
            // the using block ends, after its items are checked.
            using (var selection = OlApplicationWrapper?.GetActiveExplorerSelection())
            {
                if (selection != null)
                    return IsDataStoreContextItems(selection.Items);
            }

            return false;
        }

        private Bitmap GetBadgeBitmap()
        {
            // Any status other than Syncing or Synced falls to the failed image.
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

        private string GetBadgeSupertip()
        {
            switch (_sync)
            {
                case SyncStatus.Syncing:
                    // While syncing, the current sync subject is preferred and the generic syncing
                    // label is used only when it is null.
                    return _syncSubject ?? GetLabelText(OlResx.Sync_Syncing);

                case SyncStatus.Synced:
                    return GetLabelText(OlResx.Sync_Synced);

                default:
                    return GetLabelText(OlResx.Sync_Failed);
            }
        }

        private void ActivateRibbonAddinTab()
        {
            // Blocks the calling thread for one second before activating the tab named "AddinTab".
            Thread.Sleep(1000);
            RibbonUi.ActivateTab("AddinTab");
        }

        private void OnFindById()
        {
            int findNum;

            // A search is skipped only while one is running for the same text; different text
            // starts a new search even if another is still running.
            if (_findTask != null && _findText == _findingText)
                return;

            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.FindById);

            // Non-numeric input clears the find state without searching, so "12a" is dropped while
            // "42" looks up id 42.
            if (!int.TryParse(_findText, out findNum))
            {
                CleanFindById();
                return;
            }

            // Save criteria for the this search
            _logger.DoWithWaitCursor(() =>
            {
                // Stores the searched text so the duplicate check above can compare later input
                // against it.
                _findingText = _findText;

                _findTask = Task.Run(
                    async () => {
                        // A local Outlook task with this number is opened directly, and the cache
                        // lookup is skipped.
                        var adapter = OlConnection.Tasks.Get(findNum)?.FirstOrDefault();
                        if (adapter != null)
                        {
                            adapter.Display();
                            CleanFindById();
                            return;
                        }

                        var evtalixConnection = await _connection();
                        var taskFromCache = await evtalixConnection.Cache.ActivityNames.TryGetById(findNum);
                        // A cache hit counts only with a non-empty id; its full details are then
                        // fetched and shown through an event.
                        if (taskFromCache != null && taskFromCache.Id.IsNotEmptyId())
                        {
                            var activityData = await (await _connection()).Ui.GetActivityDetails.Invoke(taskFromCache.Id);
                            PublishEvent(new ShowActivityEvent() { Activity = activityData.Activity });
                            CleanFindById();
                            return;
                        }

                        // Reached only when neither the local tasks nor the cache hold the number.
                        MessageBox.Show(
                            string.Format(
                                OlResx.DisplayRequest_NotFoundById,
                                _findText),
                            OlResx.DisplayRequest_NotFoundById_Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);

                        CleanFindById();
                        return;
                    }
                );
                // Refreshes the context menu so it reflects that a search is now running.
                InvalidateFolderContextMenu();

                // Runs after the task ends, whether it succeeded or faulted, so a later search for
                // the same text is allowed again.
                _findTask.ContinueWith(o =>
                {
                    _findTask = null;
                    _findingText = null;
                    InvalidateFolderContextMenu();
                });
            });
        }

        private async void DoResetData()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.TriggerAsseAndFullSync);

            // An unconfigured client is sent to the settings view instead of starting a resync.
            if (Settings.IsNotConfigured)
            {
                PublishEvent(new ShowSettingsEvent());
                return;
            }

            var evtalixConnection = await _connection();
            // The project-names cache is invalidated first, then the full resync request is
            // published on a background thread.
            await evtalixConnection.Cache.ProjectsNames.InvalidateCache();
            EventAggregator.PublishOnBackgroundThread(new FullReSyncRequest());
        }
    }
}
