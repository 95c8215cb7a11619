/*
 * Exposes calendar events through async get, insert, update and list calls; each call first awaits
 * Task.Yield, so the method returns to its caller before it finishes, then gives a new Event,
 * nothing, or the list from NotSupportedList<Event>.GetEmpty().
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evtalix.Framework.Infrastructure;
using Evtalix.Model;
using Evtalix.Model.Base;
using Evtalix.Services;
using Redmine.Net.Api;
using Nito.AsyncEx;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Redmine.Services
{
    public class CalendarService
    {
        /// <summary>
        /// Lazily created Redmine client, kept with the connection for the service's lifetime.
        /// </summary>
        private readonly AsyncLazy<RedmineManager> _client;
        private readonly IConnection _connection;

        public CalendarService(AsyncLazy<RedmineManager> client, IConnection connection)
        {
            _client = client;
            _connection = connection;
        }

        public async Task<Event> Get(int eventId)
        {
            await Task.Yield();
            // Any eventId gives a new default Event; the id is not read.
            return new Event();
        }

        public async Task Insert(Event @event)
        {
            await Task.Yield();
        }

        public async Task Update(Event @event)
        {
            await Task.Yield();
        }

        public async Task<IList<Event>> All()
        {
            await Task.Yield();
            return NotSupportedList<Event>.GetEmpty();
        }
    }
}
