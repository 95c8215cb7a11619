/*
 * Supplies the tests that decide which Outlook ribbon controls and context menus apply to a
 * folder, store, task item or selection, along with the command handlers those menus call.
 * InitPatternMap registers several of the tests in PatternMap under control ids, so each control
 * is matched to its test by id. Most tests compare folder paths, store ids or entry ids against
 * OlConnection.Store. Several return false when OlConnection is null, while OlNotMyItemPattern
 * returns true in that case. The handlers resolve a task through GetTaskAdapter or GetCurrentItem
 * and record a telemetry view. They then open a URL through _urlService, publish an event, or run
 * work against the connection on a background task.
 */
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Events;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Properties;
using Evtalix.Services;
using Evtalix.Services.Events;
using Evtalix.TimeTracker.Ui.Model;
using Caliburn.Micro;
using DevExpress.Xpf.Core;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using MessageBox = DevExpress.Xpf.Core.DXMessageBox;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Evtalix.TimeTracker.Ui;

namespace Evtalix.Office.Outlook.Ui
{
    public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase,
        IHandle<SettingChanged<ClientSettings>>,
        IHandle<SyncServiceProgressInfo>, 
        IHandle<ShowMyAssigneeFolderRequest>,
        IHandle<AppInitialized>
    {
        #region menu patterns
        /// <summary>
        /// Uses a prefix match on FolderPath, so the Projects and MyWork roots match along with
        /// every folder nested under them. Other context types, or a missing connection, give
        /// false.
        /// </summary>
        public Predicate<MenuContext> OlSyncIssueMenuViewPattern => sender =>
        {
            if (!IsDataStoreContextItems(sender)) { return false; }
            if (sender.Context is MAPIFolder folder && OlConnection != null)
            {
                var outlookStore = OlConnection.Store;
                return folder.FolderPath.StartsWith(outlookStore.RootFolder.Projects.FolderPath)
                       || folder.FolderPath.StartsWith(outlookStore.RootFolder.MyWork.FolderPath);
            }
            return false;
        };

        /// <summary>
        /// Uses exact path equality, so only the Projects root itself matches and none of its
        /// subfolders do.
        /// </summary>
        public Predicate<MenuContext> OlSyncRootViewPattern => sender =>
        {
            if (!IsDataStoreContextItems(sender)) { return false; }
            if (sender.Context is MAPIFolder folder && OlConnection != null)
            {
                var store = OlConnection.Store;
                return folder.FolderPath == store.RootFolder.Projects.FolderPath;
            }
            return false;
        };
        /// <summary>
        /// Requires a path that differs from the Projects root but starts with it, so it matches
        /// only folders strictly below the root. Because of this, it and OlSyncRootViewPattern are
        /// never both true for one folder.
        /// </summary>
        public Predicate<MenuContext> OlSyncProjectsFolderViewPattern => sender =>
        {
            if (!IsDataStoreContextItems(sender)) { return false; }
            if (sender.Context is MAPIFolder folder && OlConnection != null)
            {
                var store = OlConnection.Store;
                return folder.FolderPath != store.RootFolder.Projects.FolderPath &&
                       folder.FolderPath.StartsWith(store.RootFolder.Projects.FolderPath);
            }
            return false;
        };

        /// <summary>
        /// Takes object rather than MenuContext and unwraps an IRibbonControl to its Context. If
        /// that Context is null, the control itself becomes the context, matches none of the type
        /// checks, and the result is false. For the user's own store, store ids are compared. For a
        /// shared store, the test is a path prefix against the root's FullFolderPath.
        /// </summary>
        public Predicate<object> OlTtRibbonPattern => sender =>
        {
            if (OlConnection == null || sender == null) { return false; }
            var storeId = OlConnection.Store.StoreId;
            var isOwnStore = OlConnection.Store.IsOwnStore;
            var rootPath = OlConnection.Store.RootFolder.FullFolderPath;
            var context = (sender as IRibbonControl)?.Context ?? sender;
            if (isOwnStore)
            {
                if (context is Store store) return store.StoreID == storeId;
                if (context is MAPIFolder folder) return folder.StoreID == storeId;
                if (context is TaskItem task) return (task.Parent as MAPIFolder)?.StoreID == storeId;
                // A selection counts if at least one selected task's parent folder is in this
                // store. Items that are not tasks are ignored.
                if (context is Selection selection)
                    return selection.OfType<TaskItem>().Select(x => x.Parent).OfType<MAPIFolder>()
                        .Any(x => x?.StoreID == storeId);
                if (context is IList<object> items)
                    return items.OfType<TaskItem>().Select(x => x.Parent).OfType<MAPIFolder>().Any(x => x?.StoreID == storeId);
            }
            else
            {
                // In a shared store, a Store context is rejected outright; only folders and tasks
                // under the root path can match.
                if (context is Store) return false;
                if (context is MAPIFolder folder && !folder.FolderPath.IsNullOrEmpty())
                    return folder.FolderPath.StartsWith(rootPath);
                // If the task's parent is not a folder or has a null path, control falls through
                // the remaining checks, none of which match a TaskItem, and ends at false.
                if (context is TaskItem task)
                    if (task.Parent is MAPIFolder f && f.FolderPath != null)
                        return f.FolderPath.StartsWith(rootPath);
                if (context is Selection selection)
                    return selection.OfType<TaskItem>().Select(x => x.Parent)
                        .OfType<MAPIFolder>().Where(x => x.FullFolderPath != null)
                        .Any(x => x.FullFolderPath.StartsWith(rootPath));
                if (context is IList<object> items)
                    return items.OfType<TaskItem>().Select(x => x.Parent)
                        .OfType<MAPIFolder>().Where(x => x.FullFolderPath != null)
                        .Any(x => x.FullFolderPath.StartsWith(rootPath));
            }

            return false;
        };

        /// <summary>
        /// Only a shared store can match, and only when the context is the root folder itself,
        /// identified by EntryID rather than by path.
        /// </summary>
        public Predicate<object> OlSharedRootFolderPattern => sender =>
        {
            if (OlConnection == null || sender == null) { return false; }
            var isOwnStore = OlConnection.Store.IsOwnStore;
            var rootEntryId = OlConnection.Store.RootFolder.EntryID;
            var context = (sender as IRibbonControl)?.Context ?? sender;
            if (isOwnStore) return false;
            if (context is Store) return false;
            return context is MAPIFolder folder && folder.EntryID == rootEntryId;
        };

        /// <summary>
        /// Ignores the menu context; visibility depends only on the state held in _sync.
        /// </summary>
        public Predicate<MenuContext> OlSyncServiceErrorPattern => context =>
            IsServiceIssueState(_sync);

        /// <summary>
        /// This test has the reverse sense: it is true when the context is not a folder, when there
        /// is no connection, or when the folder belongs to another store.
        /// </summary>
        public Predicate<MenuContext> OlNotMyItemPattern => sender =>
        {
            if (!(sender.Context is MAPIFolder folder)) { return true; }
            if (OlConnection == null) { return true; }
            return folder.StoreID != OlConnection.Store.StoreId;
        };

        /// <summary>
        /// With no connection, the null-conditional yields null, and null == false is false. So
        /// this is true only when a connection exists and reports that it is not initialized.
        /// </summary>
        public Predicate<MenuContext> OlSyncNotInitializedPattern => context =>
            OlConnection?.IsServiceInitialized() == false;

        /// <summary>
        /// Is true whenever the service is not initialized, whatever the context. Otherwise the
        /// context must be a Selection or TaskItem and GetCurrentItem must resolve to a TaskItem.
        /// </summary>
        public Predicate<MenuContext> OlTaskViewPattern => context =>
        {
            var isItemSelected = context.Context is Selection;
            var isSingleSelect = context.Context is TaskItem;
            var isOpenItem = isSingleSelect || isItemSelected;
            var isWbsTask = isOpenItem && GetCurrentItem(context) is TaskItem;
            return OlSyncNotInitializedPattern(context) || isWbsTask;
        };

        /// <summary>
        /// Needs a resolved task adapter with a non-empty ProjectId, so tasks without a project
        /// hide the project menu.
        /// </summary>
        public Predicate<MenuContext> OlProjectTaskViewPattern => context =>
        {
            var isItemSelected = context.Context is Selection;
            var isSingleSelect = context.Context is TaskItem;
            var isOpenItem = isSingleSelect || isItemSelected;
            if (isOpenItem)
            {
                var ps = GetTaskAdapter(context);
                return ps != null && !ps.ProjectId.IsEmptyId();
            }

            return false;
        };

        public Predicate<MenuContext> OlTaskItemPattern => context =>
            IsOutlookColumnListPattern(context) || OlTaskViewPattern(context);

        public Predicate<MenuContext> OlTaskItemNoClipboardPattern => context =>
            IsOutlookColumnListPattern(context) || OlTaskViewPattern(context);

        /// <summary>
        /// Derived ribbons supply the test for their tracking menu; it is not registered in
        /// InitPatternMap here.
        /// </summary>
        protected abstract Predicate<MenuContext> OlTrackItemMenuViewPattern { get; }
        #endregion


        /// <summary>
        /// Its setter is public and its getter protected. It must be assigned before OpenTask or
        /// OpenProject run, because both call it without a null check.
        /// </summary>
        public IUrlService _urlService { set; protected get; }

        protected virtual void InitPatternMap(IRibbonUI ribbonUi)
        {
            // Keys are ribbon control ids. The assignee and property menus share
            // OlTaskViewPattern.
            PatternMap.Add("Evtalix.TaskItemContextMenu", OlTaskItemPattern);
            PatternMap.Add("Evtalix.AssigneeItemContextMenu", OlTaskViewPattern);
            PatternMap.Add("Evtalix.PropertyItemContextMenu", OlTaskViewPattern);
            PatternMap.Add("Evtalix.ProjectTaskItemContextMenu", OlProjectTaskViewPattern);
            PatternMap.Add("Evtalix.Ribbon", OlTtRibbonPattern);
            PatternMap.Add("Evtalix.ServiceContextMenu", OlSyncServiceErrorPattern);
            PatternMap.Add("Evtalix.ServiceReloadContextMenu", OlSyncNotInitializedPattern);
            PatternMap.Add("Evtalix.FolderContextMenu.Root", OlSyncRootViewPattern);
            PatternMap.Add("Evtalix.FolderContextMenu.Projects", OlSyncProjectsFolderViewPattern);
        }

        protected virtual void UpdateRibbon()
        {
            // Invalidating the control makes Office query its callbacks again, so the sync label
            // shows the current state.
            RibbonUi.InvalidateControl("buttonSyncLabel");
        }

        public void MarkAsDone(IRibbonControl sender)
        {
            // A task resolved from the control is marked directly; the explorer selection is used
            // when several items are selected or none is found.
            var task = (sender.Context as Selection)?.Count > 1 ? null : GetTaskAdapter(sender);
            // The view is tracked before either branch runs, even if no task ends up being marked.
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookMarkAsDone);
            if (task != null)
            {
                // The call runs on a background task and is not awaited, so the handler returns
                // before the service responds.
                Task.Run(async () =>
                   (await _connection()).Ui.InlineEditData.MarkAsDone(task.Id));
                return;
            }

            // The selection wrapper is disposed when the using block ends.
            using (var selection = OlApplicationWrapper.GetActiveExplorerSelection())
            {
                selection.TaskItems.ToList().ForEach(o =>
                {
                    // Items rejected by AddinItemsFilter and tasks with an empty TaskId are
                    // skipped. Each remaining task starts its own background MarkAsDone call with
                    // its Id.
                    if (!AddinItemsFilter.IsValidItem(o)) { return; }
                    var item = new TaskAdapter(o);
                    if (!item.TaskId.IsNotEmptyId()) { return; }
                    Task.Run(async () =>
                            (await _connection()).Ui.InlineEditData.MarkAsDone(item.Id));
                });
            }
        }

        public void OpenTask(IRibbonControl sender)
        {
            var task = GetTaskAdapter(sender);
            if (task != null)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookOpenTask);
                // Opens the task by TaskId and TaskKey through the URL service.
                _urlService.OpenTask(task.TaskId, task.TaskKey);
            }
        }

        public void OpenProject(IRibbonControl sender)
        {
            var task = GetTaskAdapter(sender);
            if (task != null)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookOpenProject);
                // Opens the project that owns the task, using ProjectId with the task's key.
                _urlService.OpenProject(task.ProjectId, task.TaskKey);
            }
        }

        public void SaveTaskDetailsAsPdf(IRibbonControl sender)
        {
            var task = GetTaskAdapter(sender);
            if (task == null) return;
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookSaveTaskDetailsAsPdf);
            // The default name joins type name, Id and Name; for example, type "Task", id 42 and
            // name "Design" give "Task 42 Design.pdf".
            var sfd = new SaveFileDialog
            {
                FileName = $"{task.TaskTypeName} {task.Id} {task.Name}.pdf",
                DefaultExt = "*.pdf",
                RestoreDirectory = true,
                Filter = string.Format("{0} ({1}) |*{1}", "PDF", "*.pdf")
            };
            // ShowDialog returns bool?, so a cancelled or closed dialog (false or null) stops
            // here.
            if (sfd.ShowDialog() != true) return;
            // The chosen path is captured before the background work starts, so the dialog object
            // is not read from another thread.
            var filePath = sfd.FileName;
            Task.Run(async () =>
            {
                try
                {
                    // Fetches the activity details, writes the PDF bytes to the chosen path, then
                    // opens the file with the default handler. Any failure along the way is logged
                    // instead of being raised.
                    var ct = await (await _connection()).Ui.GetActivityDetails(task.Id.ToStringId());
                    File.WriteAllBytes(filePath, await ct.GetDetailsAsPdf());
                    Process.Start(filePath);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "An error on saving task details");
                }
            });
        }

        public void DisplayOfflineTask(IRibbonControl sender)
        {
            // All three offline handlers act only when the current item is a TaskItem. They differ
            // only in the DisplayRequestType they publish and share one telemetry view.
            var item = GetCurrentItem(sender);
            if (item is TaskItem)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookDisplayOfflineItem);
                PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.DisplayRequestType.ReadOnly) { Context = item });
            }
        }

        public void EditOfflineTask(IRibbonControl sender)
        {
            var item = GetCurrentItem(sender);
            if (item is TaskItem)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookDisplayOfflineItem);
                PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.DisplayRequestType.Edit) { Context = item });
            }
        }

        public void OpenOfflineTask(IRibbonControl sender)
        {
            var item = GetCurrentItem(sender);
            if (item is TaskItem)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookDisplayOfflineItem);
                PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.DisplayRequestType.OpenDefault) { Context = item });
            }
        }

        public void CopyTask(IRibbonControl sender)
        {
            var task = GetTaskAdapter(sender);
            if (task != null)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OutlookCopyTask);
                // Copying publishes a task notification with the Executed event type for the
                // task's TaskId. The subscribers of this event carry out the copy.
                PublishEvent(new TaskNotifyEventBase(task.TaskId, Services.Events.EntityEventType.Executed));
            }
        }

        /// <summary>
        /// Gets a value indicating whether [service is invalid].
        /// </summary>
        protected bool IsServiceStateInvalid { get; set; }
    }
}
