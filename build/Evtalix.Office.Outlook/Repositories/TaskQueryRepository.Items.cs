using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Model;
using Microsoft.Office.Interop.Outlook;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Repositories
{
    public partial class TaskQueryRepository
    {
        /// <summary>
        /// A task of a saved query is kept in the folder named after the query, under Queries.
        /// </summary>
        protected override Task<List<object>> CreateItems(Activity entity)
        {
            var folder = new QueryTaskFolder(_outlookConnection.Store.RootFolder.Queries, entity.QueryName);
            var item = _outlookConnection.Store.CreateItem<TaskItem>(folder, _info.TaskMessageClass);
            return Task.FromResult(new List<object> { item });
        }

        /// <summary>
        /// The names of the query folders under Queries.
        /// </summary>
        public IList<string> Queries()
        {
            return OlApplicationWrapper.Instance.GetChildFolders(_outlookConnection.Store.RootFolder.Queries).Select(f => f.Name).ToList();
        }

        /// <summary>
        /// Deletes the folder of the query with its tasks.
        /// </summary>
        public void DeleteQuery(string name)
        {
            foreach (var folder in OlApplicationWrapper.Instance.GetChildFolders(_outlookConnection.Store.RootFolder.Queries).Where(f => f.Name == name).ToList())
            {
                OlApplicationWrapper.Instance.DeleteFolder(folder.EntryID, folder.StoreID);
            }
            _outlookConnection.Store.RootFolder.Queries.ClearTraverseFolderCache();
        }
    }
}
