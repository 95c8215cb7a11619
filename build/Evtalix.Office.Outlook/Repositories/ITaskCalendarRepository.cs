using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Adapters;

namespace Evtalix.Office.Outlook.Repositories;

/// <summary>
/// Activities kept as appointments of the task-calendar message class.
/// </summary>
public interface ITaskCalendarRepository : IOutlookRepository<Activity, ITaskCalendarEventAdapter>
{
	string MessageClass { get; }
}
