using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Adapters;

namespace Evtalix.Office.Outlook.Repositories;

/// <summary>
/// Watched activities, kept as tasks in the watched folder tree.
/// </summary>
public interface ITaskWatchedRepository : IOutlookRepository<Activity, ITaskAdapter>
{
	string MessageClass { get; }
}
