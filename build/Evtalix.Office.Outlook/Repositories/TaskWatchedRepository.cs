/*
 * Outlook-backed repository of Activity entities kept as task items in the store's MyWatched
 * folder tree. It scans only the folders yielded from MyWatched and maps entities with the shared
 * task mapping. A new entity is created as a single task item in that folder.
 */
using Evtalix.Framework.Licensing;
using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Adapters;
using Microsoft.Office.Interop.Outlook;
using NLog;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Repositories
{
    public class TaskWatchedRepository : OutlookRepositoryBase<Activity, ITaskAdapter>, ITaskWatchedRepository
    {
        override public string MessageClass => _info.TaskMessageClass;

        public TaskWatchedRepository(OutlookConnection outlookConnection, IProductInfo info) : base(outlookConnection)
        {
            _info = info;
            Logger.Trace("Initialized.");
        }

        /// <summary>
        /// Anything other than a TaskItem is released if it is a COM object and yields null, so
        /// non-task entries do not keep Outlook references.
        /// </summary>
        protected override ITaskAdapter CreateAdapter(object item)
        {
            var taskItem = item as TaskItem;
            if(taskItem == null)
            {
                if (Marshal.IsComObject(item)) Marshal.ReleaseComObject(item);
                return null;
            }

            return new TaskAdapter(taskItem);
        }

        /// <summary>
        /// A watched task is kept once, in the watched folder.
        /// </summary>
        protected override Task<List<object>> CreateItems(Activity entity)
        {
            // The item is created synchronously and returned as an already completed task holding
            // a one-element list, using the product's task message class.
            var item = _outlookConnection.Store.CreateItem<TaskItem>(_outlookConnection.Store.RootFolder.MyWatched, _info.TaskMessageClass);
            return Task.FromResult(new List<object> { item });
        }

        protected override void Map(Activity entity, ITaskAdapter adapter)
        {
            TaskRepository.MapToActivity(entity, adapter);
        }

        protected override IEnumerable<IFolder> EnumerateFolders()
        {
            // Lookup and creation both use MyWatched, so created items fall within the scanned
            // folders.
            return _outlookConnection.Store.RootFolder.MyWatched.TraverseFolder();
        }

        protected override string GetFieldIdName()
        {
            return ProductInfo.Current.PropertyIDName;
        }

        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        readonly IProductInfo _info;
    }
}
