/*
 * Task repository for Activity entities through ITaskAdapter, adding a synchronous folder cleanup.
 */
using Evtalix.Model;
using Evtalix.Model.Adapters;

namespace Evtalix.Office.Outlook.Repositories;

public interface ITaskRepository : IOutlookRepository<Activity, ITaskAdapter>, IOutlookWriteOnlyRepository<Activity, ITaskAdapter>
{
	void CleanUpFolders();
}
