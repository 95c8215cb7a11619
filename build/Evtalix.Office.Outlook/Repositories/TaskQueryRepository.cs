/*
 * Outlook-backed repository of Activity entities whose task items live in the store's Queries
 * folder tree. Items found while scanning those folders are wrapped as task adapters and mapped
 * with the shared task mapping. Missing items are created and added to the working list. Each save
 * runs inside a suppression scope for that task's id.
 */
using Evtalix.Framework.Licensing;
using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Ui;
using Evtalix.Services;
using Microsoft.Office.Interop.Outlook;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Repositories
{
    public partial class TaskQueryRepository : OutlookRepositoryBase<Activity, ITaskAdapter>, ITaskQueryRepository
    {
        override public string MessageClass => _info.TaskMessageClass;
        public TaskQueryRepository(OutlookConnection outlookConnection, IProductInfo info) : base(outlookConnection)
        {
            _info = info;
            Logger.Trace("Initialized.");
        }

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
        /// Skips creation when the list already holds an adapter that has the entity's converted id
        /// and sits in a folder whose path ends with the entity's query name, e.g. query "Overdue"
        /// and a path ending in "\Overdue"; otherwise every created item is wrapped and appended to
        /// items.
        /// </summary>
        protected override async Task CreateMissingItems(Activity entity, IList<ITaskAdapter> items)
        {
            if(items.Any(x => x.Id == entity.Id.ToId() && x.FolderPath.EndsWith(entity.QueryName)))
            {
                return;
            }

            var results = await CreateItems(entity);
            foreach(var item in results)
            {
                var adapter = CreateAdapter(item);
                items.Add(adapter);
            }
        }

        protected override IEnumerable<IFolder> EnumerateFolders()
        {
            return _outlookConnection.Store.RootFolder.Queries.TraverseFolder();
        }

        protected override string GetFieldIdName()
        {
            return ProductInfo.Current.PropertyIDName;
        }

        protected override void Map(Activity entity, ITaskAdapter adapter)
        {
            TaskRepository.MapToActivity(entity, adapter);

        }

        protected override void SaveItem(ITaskAdapter item)
        {
            // The suppression scope is disposed once the base save returns, so it covers only this
            // write.
            using(Suppressor.Global.SuppressFor(item.TaskId))
            {
                base.SaveItem(item);
            }
        }


        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        readonly IProductInfo _info;
    }
}
