using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Adapters;

namespace Evtalix.Office.Outlook.Repositories;

/// <summary>
/// Activities of the saved queries, kept as tasks in the query folders.
/// </summary>
public interface ITaskQueryRepository : IOutlookRepository<Activity, ITaskAdapter>
{
	string MessageClass { get; }
}
