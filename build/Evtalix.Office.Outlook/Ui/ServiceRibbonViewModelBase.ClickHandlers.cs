/*
 * Holds the ribbon callbacks for the Outlook add-in: click handlers, enabled and visible checks,
 * and two event-aggregator handlers. Each click handler reads the clicked item or the selection
 * from the ribbon control or the active explorer, then acts in one of four ways. It publishes a
 * CopyAndDisplayRequest, opens a browser page through _urlService, calls the server through the
 * _connection factory on a background task, or writes a file. The visibility checks compare an
 * item's store with the store of OlConnection. The handlers at the end keep the cached OfflineMode
 * value current and show sync progress in the Outlook status bar.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Events;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.Model;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Events;
using Evtalix.Services;
using Evtalix.Services.Events;
using Caliburn.Micro;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Microsoft.Office.Interop.Outlook;
using NLog;
using Action = System.Action;
using Evtalix.Model.Enums;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Ui
{
    using Properties = ClientSettings.Properties;

    public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase, IHandle<SettingChanged<ClientSettings>>,
        IHandle<SyncServiceProgressInfo>,
        IHandle<ShowMyAssigneeFolderRequest>, IHandle<AppInitialized>
    {
        public void OnCopyAndDisplayClick(IRibbonControl sender)
        {
            // Telemetry is recorded before the item is checked, so it is counted even when the
            // item is neither a mail nor a task.
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookCopyAndDisplay);
            object item = GetCurrentItem(sender);

            // The mail and task checks are independent, and any other item type publishes nothing.
            // Mail text goes through HtmlRemoval before it is sent, while a task sends its plain
            // Body unchanged.
            var mailItem = item as MailItem;
            if (mailItem != null)
            {
                PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                             {
                                 Title = mailItem.Subject,
                                 Message = HtmlRemoval.CleanupHtml(mailItem.HTMLBody),
                                 Context = mailItem
                             });
            }

            var taskItem = item as TaskItem;
            if (taskItem != null)
            {
                PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                             {
                                 Title = taskItem.Subject,
                                 Message = taskItem.Body,
                                 Context = taskItem
                             });
            }
        }

        /// <summary>
        /// Publishes one request of the given type for each item in the active explorer selection,
        /// and each request carries only the item as Context. The telemetry view is always
        /// OutlookCopyAsLink, whatever requestType is.
        /// </summary>
        private void CreateCopyAndDisplayRequest(CopyAndDisplayRequest.RequestType requestType)
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookCopyAsLink);
            SelectionWrapper selection = OlApplicationWrapper.GetActiveExplorerSelection();

            try
            {
                foreach (object obj in selection.Items)
                {
                    PublishEvent(new CopyAndDisplayRequest(requestType)
                                 {
                                     Context = obj
                                 });
                }
            }
            finally
            {
                // The finally block releases the selection wrapper even if publishing an event
                // throws partway through the loop.
                if (selection != null)
                {
                    selection.Dispose();
                }
            }
        }

        /// <summary>
        /// Reacts only when there is an updated setting and the change involves OfflineMode. It
        /// then stores the new value as the cached constant "OfflineMode", so code that reads that
        /// cache sees the new mode.
        /// </summary>
        public void Handle(SettingChanged<ClientSettings> message)
        {
            if (message.UpdatedSetting == null)
            {
                return;
            }

            if (!message.CheckForSettings(Properties.OfflineMode))
            {
                return;
            }

            Cache.The().AddConstantToCache("OfflineMode", message.UpdatedSetting.OfflineMode);
        }

        public void OnCopyTaskInUrlClick(IRibbonControl sender)
        {
            // Telemetry is recorded before the selection guard, so clicks with an empty or
            // non-Selection context are counted too.
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookOpenInBrowserTask);

            var selection = sender.Context as Selection;
            if (selection != null && selection.Count >= 1)
            {
                // OfType drops everything that is not a task, and ToList takes a snapshot before
                // any browser page opens. Tasks that fail the add-in filter or have an empty
                // TaskId are skipped without notice. With three valid tasks selected, three task
                // pages open.
                selection.OfType<TaskItem>().ToList().ForEach(o =>
                                                              {
                                                                  if (AddinItemsFilter.IsValidItem(o))
                                                                  {
                                                                      var task = new TaskAdapter(o);
                                                                      if (task.TaskId.IsNotEmptyId())
                                                                      {
                                                                          _urlService.OpenTask(task.TaskId);
                                                                      }
                                                                  }
                                                              });
            }
        }

        public void OnCopyProjectInUrlClick(IRibbonControl sender)
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookOpenInBrowserProject);

            var selection = sender.Context as Selection;
            if (selection != null && selection.Count >= 1)
            {
                // Works like the task variant above, but reads ProjectId and opens project pages.
                // Two selected tasks in the same project therefore open that project twice.
                selection.OfType<TaskItem>().ToList().ForEach(o =>
                                                              {
                                                                  if (AddinItemsFilter.IsValidItem(o))
                                                                  {
                                                                      var task = new TaskAdapter(o);
                                                                      if (task.ProjectId.IsNotEmptyId())
                                                                      {
                                                                          _urlService.OpenProject(task.ProjectId);
                                                                      }
                                                                  }
                                                              });
            }
        }

        public void OnCopyTasksInBothClick(IRibbonControl sender)
        {
            var selection = sender.Context as Selection;
            // This guard runs before the telemetry call, so unlike the open-in-browser handlers,
            // only non-empty selections are counted.
            if (selection == null || selection.Count < 1)
            {
                return;
            }

            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookCopyAsLink);
            // OfType<object> only drops null entries, so CopyBrowserUrl receives every selected
            // item whatever its type. Filtering by type is left to CopyBrowserUrl.
            selection.OfType<object>().ToList().ForEach(CopyBrowserUrl);
        }

        public void OnCopyMessagesInBothClick(IRibbonControl sender)
        {
            var selection = sender.Context as Selection;
            if (selection == null || selection.Count < 1)
            {
                return;
            }

            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookCopyToClipboard);
            // All selected tasks are published before all selected mails. With the selection [mail
            // A, task B], the requests go out as B then A, whatever order the selection has.
            foreach (var taskItem in selection.OfType<TaskItem>())
            {
                PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Message)
                             {
                                 Message = taskItem.Body,
                             });
            }

            foreach (var mailItem in selection.OfType<MailItem>())
            {
                // Mail uses the plain-text Body here, unlike OnCopyAndDisplayClick, which cleans
                // HTMLBody.
                PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Message)
                             {
                                 Message = mailItem.Body,
                             });
            }
        }

        public void OnCopyTasksInBothListClick(IRibbonControl sender)
        {
            var selection = sender.Context as Selection;
            if (selection == null || selection.Count < 1)
            {
                return;
            }

            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookCopyAsLink);
            // Each selected non-null item is passed to CopyTaskToClipboard, which decides what to
            // do with items of other types.
            selection.OfType<object>().ToList().ForEach(CopyTaskToClipboard);
        }

        public void OnCopyProjectsInBothListClick(IRibbonControl sender)
        {
            var selection = sender.Context as Selection;
            if (selection == null || selection.Count < 1)
            {
                return;
            }

            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookCopyAsLink);
            // Same pattern as the task list copy, but each item goes to CopyProjectToClipboard.
            selection.OfType<object>().ToList().ForEach(CopyProjectToClipboard);
        }

        public bool GetIsOpenTaskEnabled(IRibbonControl control)
        {
            object contextItem = GetCurrentItem(control);
            // The && chain short-circuits, so GetTaskAdapter is only built for a current item that
            // exists and passes AddinItemsFilter. The button is enabled only when that adapter
            // also has a non-empty TaskId.
            return contextItem != null
                   && AddinItemsFilter.IsValidItem(contextItem)
                && GetTaskAdapter(control).TaskId.IsNotEmptyId();
        }

        public bool GetIsOpenProjectEnabled(IRibbonControl control)
        {
            object contextItem = GetCurrentItem(control);
            // Unlike GetIsOpenTaskEnabled, this does not check the project id. Any valid current
            // item enables the button.
            return contextItem != null
                   && AddinItemsFilter.IsValidItem(contextItem);
        }

        public void OnMarkAsDoneClick(IRibbonControl sender)
        {
            // When the control yields a task adapter, only that task is marked done. Otherwise
            // every task item in the active explorer selection is marked through MarkAsDone.
            var task = GetTaskAdapter(sender);
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookMarkAsDone);
            if (task != null)
            {
                // The returned Task is discarded, so the click returns before the server call
                // finishes and its outcome is not seen here.
                Task.Run(async () =>
                               (await _connection()).Ui.InlineEditData.MarkAsDone(task.Id));
            }
            else
            {
                SelectionWrapper selection = OlApplicationWrapper.GetActiveExplorerSelection();
                try
                {
                    // ToList takes a snapshot of the adapters before the calls start, and the
                    // finally block disposes the wrapper even if one call throws.
                    selection.TaskItems.ToList().ForEach(MarkAsDone);
                }
                finally
                {
                    if (selection != null)
                    {
                        selection.Dispose();
                    }
                }
            }
        }

        public void MarkAsDone(TaskAdapter adapter)
        {
            // Fire-and-forget as well. The connection is awaited inside the background task, and
            // the request uses the adapter's Id.
            Task.Run(async () =>
                               (await _connection()).Ui.InlineEditData.MarkAsDone(adapter.Id));
        }

        public void OnTaskOpenItemClick(IRibbonControl sender)
        {
            var task = GetTaskAdapter(sender);
            if (task != null)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookOpenInBrowserTask);
                // No empty-id check is made here; the enabled callbacks are where TaskId is
                // tested.
                _urlService.OpenTask(task.TaskId);
            }
        }

        public void OnProjectOpenItemClick(IRibbonControl sender)
        {
            var task = GetTaskAdapter(sender);
            if (task != null)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookOpenInBrowserProject);
                // GetIsOpenProjectEnabled does not test ProjectId, so it may be empty when it is
                // passed on.
                _urlService.OpenProject(task.ProjectId);
            }
        }

        public void OnSaveTaskPdfClick(IRibbonControl sender)
        {
            var task = GetTaskAdapter(sender);
            if (task == null)
            {
                return;
            }

            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookSaveTaskPdf);
            // The default file name joins type name, id and name with spaces. For example, "Bug",
            // 42 and "Login" give "Bug 42 Login.pdf".
            var sfd = new SaveFileDialog
                      {
                          FileName = $"{task.TaskTypeName} {task.Id} {task.Name}.pdf",
                          DefaultExt = "*.pdf",
                          RestoreDirectory = true,
                          Filter = $"{"PDF"} ({"*.pdf"}) |*{"*.pdf"}"
                      };

            // ShowDialog returns a nullable bool, so a cancelled or dismissed dialog (false or
            // null) does nothing. The path is copied to a local before the background task
            // captures it.
            if (sfd.ShowDialog() == true)
            {
                string filePath = sfd.FileName;
                Task.Run(async () =>
                               {
                                   try
                                   {
                                       // The details are fetched by string id and rendered to PDF.
                                       // The bytes are written over any existing file, and the
                                       // file is then opened with the shell's default handler.
                                       ActivityDetails details = await (await _connection()).Ui.GetActivityDetails(task.Id.ToStringId());
                                       byte[] bytes = await details.GetDetailsAsPdf();
                                       File.WriteAllBytes(filePath, bytes);
                                       Process.Start(filePath);
                                   }
                                   catch (System.Exception ex)
                                   {
                                       // Failures in the fetch, the write or the launch are only
                                       // logged. No message is shown to the user, and the click
                                       // has already returned.
                                       _logger.Error(ex, "An error on saving task details");
                                   }
                               });
            }
        }

        public void OnTaskCopyLinkClick(IRibbonControl sender)
        {
            object item = GetCurrentItem(sender);
            // Only a TaskItem produces a Url request, and the item read on the line above is the
            // one sent as Context.
            if (GetCurrentItem(sender) is TaskItem)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookCopyAsLink);
                PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Url)
                             {
                                 Context = item,
                             });
            }
        }

        public void OnProjectCopyLinkClick(IRibbonControl sender)
        {
            object item = GetCurrentItem(sender);
            // Same as the task link copy, but the request type is Project.
            if (GetCurrentItem(sender) is TaskItem)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookCopyAsLink);
                PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                             {
                                 Context = item,
                             });
            }
        }

        public void OnTaskCopyToClipboardClick(IRibbonControl sender)
        {
            object item = GetCurrentItem(sender);
            // Sends the task as an Email request. Non-task items do nothing.
            if (item is TaskItem)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookCopyAsLink);
                PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Email)
                             {
                                 Context = item,
                             });
            }
        }

        public bool IsActive(IRibbonControl sender)
        {
            // Returns false only when the context is a folder in the same store as OlConnection.
            // With no folder or no connection, it returns true.
            var contextFolder = sender.Context as MAPIFolder;
            if (contextFolder == null)
            {
                return true;
            }

            if (OlConnection == null)
            {
                return true;
            }

            // For example, a folder whose StoreID equals the connection's StoreId gives false; a
            // folder from another mailbox gives true.
            return contextFolder.StoreID != OlConnection.Store.StoreId;
        }

        public bool IsActiveOnContext(object sender)
        {
            // This check is the reverse in spirit of IsActive: here a missing connection or sender
            // means "not ours" and returns false.
            if (OlConnection == null || sender == null)
            {
                return false;
            }

            var storeId = OlConnection.Store.StoreId;

            // A ribbon control is unwrapped to its Context. If that Context is null, the sender
            // itself is tested, and it matches none of the types below.
            object o = (sender as IRibbonControl)?.Context ?? sender;
            if (o is Store)
            {
                return ((Store) o).StoreID == storeId;
            }

            if (o is MAPIFolder)
            {
                return ((MAPIFolder) o).StoreID == storeId;
            }

            if (o is TaskItem)
            {
                // A task belongs to the store of its parent folder. A parent that is not a
                // MAPIFolder gives null, which never equals storeId.
                return (((TaskItem) o).Parent as MAPIFolder)?.StoreID == storeId;
            }

            if (o is Selection)
            {
                // A selection counts when any selected task's parent folder is in the connection's
                // store. Non-task items are ignored, so a selection of mails only returns false.
                return ((Selection) o).OfType<TaskItem>().Select(x => x.Parent).OfType<MAPIFolder>().Any(x => x?.StoreID == storeId);
            }

            if (o is IList<object>)
            {
                // Same rule for a plain object list, such as a context handed over as
                // IList<object>.
                return ((IList<object>) o).OfType<TaskItem>().Select(x => x.Parent).OfType<MAPIFolder>().Any(x => x?.StoreID == storeId);
            }

            return false;
        }

        /// <summary>
        /// Triggered when the Create Entry RibbonButton gets clicked.
        /// </summary>
        public void OnCreateEntryClick(IRibbonControl sender)
        {
            var task = GetTaskAdapter(sender);
            if (task != null)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookCreateTimeEntry);
                // The adapter's TaskId goes out with EntityEventType.Created, and listeners of
                // TaskNotifyEventBase carry out the creation.
                PublishEvent(new TaskNotifyEventBase(task.TaskId, EntityEventType.Created));
            }
        }

        public void Handle(SyncServiceProgressInfo message)
        {
            const string eventProcessing = "Event processing";
            // The checks run in priority order: sync complete without error, then error, then
            // progress. Only the first matching branch updates the status bar.
            if (message.Completed && !message.IsFailed)
            {
                // Without a subject, the enum name Synced is shown.
                StatusBarAdapter.NotificationPanelTitle = message.Subject ?? SyncStatus.Synced.ToString();
                StatusBarAdapter.HideProgressPanel();
            }
            else if (message.IsFailed)
            {
                string text = $"Error during {eventProcessing}: {message.ErrorMessage}";
                StatusBarAdapter.NotificationPanelTitle = text;
                // Only this branch writes _sync. The progress panel is not hidden here, so the
                // last progress values stay visible.
                _sync = SyncStatus.Failed;
                _logger.Error(message.ErrorMessage);
            }
            else
            {
                // An unfinished message whose counts are equal is still treated as synced. With
                // Total 10 and Processed 10, "Synced" is shown; 0 of 0 also lands here.
                if (message.Processed == message.Total)
                {
                    StatusBarAdapter.NotificationPanelTitle = SyncStatus.Synced.ToString();
                    StatusBarAdapter.HideProgressPanel();
                }
                else
                {
                    StatusBarAdapter.NotificationPanelTitle = message.Subject ?? eventProcessing;
                    // The range is set before the value, so with Total 10 and Processed 4 the bar
                    // shows 4 of 10.
                    StatusBarAdapter.ProgressRangeValue = message.Total;
                    StatusBarAdapter.ProgressValue = message.Processed;

                    StatusBarAdapter.ShowProgressPanel();
                }
            }
        }
    }
}
