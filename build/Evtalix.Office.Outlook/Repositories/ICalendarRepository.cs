using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Adapters;

namespace Evtalix.Office.Outlook.Repositories;

/// <summary>
/// Calendar events kept as appointments of the event message class.
/// </summary>
public interface ICalendarRepository : IOutlookRepository<Event, ICalendarEventAdapter>
{
	string MessageClass { get; }
}
