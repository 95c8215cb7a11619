using Evtalix.Model;

namespace Evtalix.Services
{
    /// <summary>
    /// The service's calendar events, read and changed as observables.
    /// </summary>
    public interface ICalendarService : IDataService<Event>
    {
    }
}
