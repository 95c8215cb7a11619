/*
 * Keeps Outlook task items in step with activities: each activity gets one task item in every
 * folder a TaskLocator picks for it. The base repository drives the flow, calling CreateAdapter to
 * wrap items found in the folders from EnumerateFolders, CreateItems or CreateMissingItems to fill
 * gaps, Map to copy fields, and SaveItem to persist. CreateMissingItems deletes items in folders
 * the locator no longer lists and extra copies within one folder, and adds items for listed
 * folders that lack one. MapToActivity is internal static, so other code can map an activity
 * without a repository.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Licensing;
using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Office.Outlook.Ui;
using Evtalix.Services;
using NLog;
using Microsoft.Office.Interop.Outlook;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Repositories
{
    using FolderWrapper = Evtalix.Office.Outlook.Folders.FolderWrapper;

    public class TaskRepository : OutlookRepositoryBase<Activity, ITaskAdapter>, ITaskRepository
    {
        private static readonly Logger _logger = LogManager.GetLogger("TaskRepository");
        private readonly IProductInfo _info;
        /// <summary>
        /// Decides which folders an activity's task items belong in; both CreateItems and
        /// CreateMissingItems ask it.
        /// </summary>
        private readonly TaskLocator _taskLocator;

        public override string MessageClass { get { return _info.TaskMessageClass; } }

        public TaskRepository(OutlookConnection outlookConnection, IProductInfo info, TaskLocator taskLocator) : base(outlookConnection) 
        {
            _info = info;
            _taskLocator = taskLocator;
        }

        /// <summary>
        /// Wraps an Outlook item found during enumeration; anything that is not a TaskItem has its
        /// COM reference released here and yields null.
        /// </summary>
        protected override ITaskAdapter CreateAdapter(object item) 
        {
            var taskItem = item as TaskItem;

            if (taskItem == null)
            {
                if (Marshal.IsComObject(item)) Marshal.ReleaseComObject(item);
                return null;
            }

            return new TaskAdapter(taskItem, false);
        }

        protected override void SaveItem(ITaskAdapter item) 
        {
            // The base save runs inside a suppression scope keyed by the task id, disposed once
            // the save returns or throws.
            using (Suppressor.Global.SuppressFor(item.TaskId))
            {
                base.SaveItem(item);
            }
        }

        protected override async Task CreateMissingItems(Activity activity, IList<ITaskAdapter> items)
        {
            // Items are grouped by parent folder EntryID, and items whose Parent is not a
            // MAPIFolder are left out. A group in a folder not in expected is deleted whole; a
            // group in an expected folder keeps its first item and deletes the rest. Example:
            // expected {A, B}, items two in A and one in C; the second A item and the C item are
            // deleted.
            ICollection<FolderWrapper> expected = (await _taskLocator.GetTaskLocations(activity)).ToList();
            // Resolve items stored in wrong locations
            var toDelete = items.Cast<TaskAdapter>()
                .Select(adapter => new {adapter, folder = adapter.TaskItem.Parent as MAPIFolder})
                .Where(a => a.folder != null)
                .Select(a => new {a.adapter, folderEntryId = a.folder.EntryID})
                .GroupBy(a => a.folderEntryId, a => a.adapter)
                .Select(in_folder => in_folder)
                .Select(folderItem => new
                {
                    folderItem,
                    expected_folder = !expected.Select(f => f.EntryID).Contains(folderItem.Key)
                })
                .SelectMany(
                    a => a.expected_folder ? a.folderItem : a.folderItem.Skip(1),
                    (a, toRemove) => toRemove)
                .ToList();

            // Taken before any deletion, but deletions never empty an expected folder, so the
            // check below still holds. In the example, B has no item, so one is created there.
            List<MAPIFolder> folders = items.Cast<TaskAdapter>().Select(a => a.TaskItem.Parent).OfType<MAPIFolder>()
                .ToList();

            foreach (TaskAdapter taskAdapter in expected
                .Where(folderWrapper => !folders.Any(f => folderWrapper.EntryID == f.EntryID))
                .Select(folderWrapper => CreateTaskItem(activity, folderWrapper)))
            {
                // New items start unread, unless the loop below marks them for the Projects root.
                taskAdapter.UnRead = true;
                items.Add(taskAdapter);
            }

            // Each item is taken out of the list first so the caller no longer sees it, then
            // deleted inside a suppression scope for its task id.
            foreach (TaskAdapter taskAdapter in toDelete)
            {
                items.Remove(taskAdapter);
                using (Suppressor.Global.SuppressFor(taskAdapter.TaskId))
                {
                    Delete(taskAdapter);
                }
            }

            // Runs over the final list, including items just created, so an item filed directly in
            // the Projects root folder, not a subfolder, gets ForceUnReadFalse.
            foreach (TaskAdapter adp in items.Cast<TaskAdapter>())
            {
                var projectEntryID = _outlookConnection.Store.RootFolder.Projects.EntryID;

                if ((adp.TaskItem.Parent.EntryID == projectEntryID))
                {
                    adp.ForceUnReadFalse = true;
                }
            }
        }

        /// <summary>
        /// A new task item in each folder the task belongs in. CreateMissingItems above creates
        /// them itself, and only in the folders that hold none yet.
        /// </summary>
        protected override async Task<List<object>> CreateItems(Activity entity)
        {
            // Items are returned as plain objects; the base class wraps them.
            return (await _taskLocator.GetTaskLocations(entity))
                .Select(folder => (object)_outlookConnection.Store.CreateItem<TaskItem>(folder, _info.TaskMessageClass))
                .ToList();
        }

        protected override IEnumerable<IFolder> EnumerateFolders()
        {
            // Folders are searched in order: the MyWork tree, the MyWatched tree only for Redmine,
            // then the Projects tree.
            var result = _outlookConnection.Store.RootFolder.MyWork.TraverseFolder();
            if (ProductInfo.Current.IsRedmine)
            {
                result = result.Concat(_outlookConnection.Store.RootFolder.MyWatched.TraverseFolder());
            }
            return result.Concat(_outlookConnection.Store.RootFolder.Projects.TraverseFolder());
        }

        protected override string GetFieldIdName()
        {
            return ProductInfo.Current.PropertyIDName;
        }

        protected override OlUserPropertyType GetFieldIdType()
        {
            return OlUserPropertyType.olInteger;
        }

        protected override void Map(Activity entity, ITaskAdapter adapter)
        {
            MapToActivity(entity, adapter);
        }

        /// <summary>
        /// Overwrites the adapter's fields from the activity; saving is left to the caller.
        /// </summary>
        internal static void MapToActivity(Activity entity, ITaskAdapter adapter)
        {
            ITaskAdapter a = adapter;
            a.TaskId = entity.Id.ToId();
            a.Name = entity.Name;

            // HTML is stripped, as the item keeps plain text.
            a.Description = entity.Description.RemoveHtml();
            a.Progress = System.Convert.ToInt32(entity.Progress);
            a.ActualCompletionDate = entity.ActualCompletionDate;
            a.StartDate = entity.StartDate;
            a.EndDate = entity.EndDate;
            a.EstimatedHours = entity.EstimatedHours;
            a.TaskBilled = entity.Billed;
            a.ProjectId = entity.ProjectId.ToId();
            a.ProjectName = entity.ProjectName;
            a.TaskStatusId = entity.TaskStatusId.ToId();
            a.TaskStatusName = entity.TaskStatusName;
            a.PriorityId = entity.PriorityId.ToId();
            a.PriorityName = entity.PriorityName;
            a.TaskTypeId = entity.TaskTypeId.ToId();
            a.TaskTypeName = entity.TaskTypeName;
            a.ParentId = entity.ParentId.ToNullableId();
            a.ParentName = entity.ParentName;
            a.ActualHours = entity.ActualHours;
            a.HoursLeft = entity.HoursLeft;
            a.ChildsEstimatedHours = entity.ChildsEstimatedHours;
            a.IsPrivate = entity.IsPrivate;
            a.IsMilestone = entity.IsMilestone;
            a.TaskKey = entity.TaskKey;
            a.CreatorName = entity.CreatorName;
            // An empty category on the activity keeps whatever category the item already has.
            if (entity.CategoryName.IsNotNullOrEmpty()) 
            {
                a.CategoryName = entity.CategoryName;
            }
            a.TaskVersionName = entity.TaskVersionName;
            a.Assignees = entity.Assignees;
            a.TaskStatusCompleted = entity.TaskStatusCompleted;
            a.TaskStatusDeferred = entity.TaskStatusDeferred;
            // A missing modification date is stamped with the local current time.
            a.LastModificationDate = entity.LastModificationDate ?? System.DateTime.Now;
            a.SetUserField(TaskAdapter.PropertyProjectCompleted, entity.ProjectStatusTreatAsCompleted, true);

            // Only custom fields with a non-null Values list are written; errors in one field are
            // logged and the loop moves on, so one bad field never blocks the rest.
            if (entity.CustomFields != null)
                foreach (CustomField customField in entity.CustomFields.Where(x => x.Values != null))
                {
                    string name = customField.DisplayName;
                    string suffix = " CF" + customField.Id;
                    try
                    {
                        // The name is cut so name plus suffix stays within 63 characters. Example:
                        // id 12 gives " CF12" (5 characters), so a 70-character display name is
                        // cut to 58, giving 63 in all. A null display name throws here and is
                        // logged.
                        if ((name.Length + suffix.Length) > 63)
                        {
                            name = name.Truncate(63 - suffix.Length);
                        }

                        string fieldName = name + suffix;
                        if (customField.FieldTypeEnum == FieldType.Boolean)
                        {
                            bool boolValue;
                            // Accepts "true" or "false" in any case; failing that, only "1" means
                            // true, so an empty list or any other text stores false.
                            if (!bool.TryParse(customField.Values.FirstOrDefault(), out boolValue))
                            {
                                boolValue = customField.Values.FirstOrDefault() == "1";
                            }

                            adapter.SetCustomField(fieldName, boolValue, true);
                        }
                        else if (customField.FieldTypeEnum == FieldType.Date)
                        {
                            System.DateTime value;
                            // An unparsable or missing date leaves the existing field value
                            // untouched.
                            if (System.DateTime.TryParse(customField.Values.FirstOrDefault(), out value))
                            {
                                adapter.SetCustomField(fieldName, value, true);
                            }
                        }
                        else
                        {
                            // Other types, such as multi-value lists, are stored as one
                            // comma-separated string.
                            adapter.SetCustomField(fieldName, string.Join(", ", customField.Values), true);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        _logger.Error(ex, "An error while sets custom field " + suffix + " - '" + name + "'");
                    }
                }
        }

        private TaskAdapter CreateTaskItem(Activity activity, FolderWrapper folderWrapper)
        {
            // Unlike adapters from CreateAdapter, which pass false, adapters for newly created
            // items pass true.
            return new TaskAdapter(_outlookConnection.Store.CreateItem<TaskItem>(folderWrapper, _info.TaskMessageClass), true);
        }

        public void CleanUpFolders()
        {
            _logger.Trace("Cleaning up task folders");
            // Only the Projects tree is cleaned up; MyWork and MyWatched are not touched.
            _outlookConnection.Store.RootFolder.Projects.Cleanup();
        }

        public async Task CreateProjectFolder(int projectId, string projectName)
        {
            // Delegates to the locator, which owns folder layout, so the folder can exist before
            // any task is placed in it.
            await _taskLocator.CreateEmptyProjectFolder(projectId, projectName);
        }
    }
}
