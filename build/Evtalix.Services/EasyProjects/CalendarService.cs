/*
 * Reads and writes calendar events through the project-management client, converting between
 * client event entities and Evtalix event models. Reads project each entity into a model and fill
 * in its creator by a synchronous user lookup on the shared connection, while writes build a fresh
 * client entity from the model's fields. Insert also depends on the connection's current user and
 * writes the new id back into the caller's object.
 */
using System;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;
using EvbeVel.Client;
using Even = Evtalix.Model.Event;
using Entities = EasyProjects.ClientModel.Entities;
using Model = Evtalix.Model;
using ModelUser = Evtalix.Model.User;

namespace Evtalix.Services.EasyProjects
{
    public class CalendarService : ICalendarService, IDataService<Even>
    {
        private readonly IEasyProjectsClient _client;
        /// <summary>
        /// Supplies the creator lookup for reads and the current user for inserts; all event
        /// requests go through the client.
        /// </summary>
        private readonly EasyProjectsConnection _connection;

        public CalendarService(IEasyProjectsClient client, EasyProjectsConnection connection)
        {
            if (client == null)
                throw new ArgumentNullException("client");

            if (connection == null)
                throw new ArgumentNullException("connection");

            _client = client;
            _connection = connection;
        }

        public IObservable<Even> Get(int eventId)
        {
            // Wait inside Select blocks until the creator lookup for this event finishes, and Rx
            // Wait throws if that lookup ends without a value, which turns into an error on the
            // returned sequence.
            return _client.GetAsync<Entities.Event>(eventId)
                          .Select(e => new Even
                          {
                              EventId = e.EventID,
                              Name = e.Name,
                              Description = e.Description,
                              EndDate = e.EndDate,
                              CreatorId = e.CreatorID,
                              Creator = _connection.Users.Get(e.CreatorID).Wait()
                          });
        }

        public IObservable<Unit> Insert(Even @event)
        {
            if (@event == null)
                throw new ArgumentNullException("event");

            // Overwrites any creator the caller set, mutating the passed object before the request
            // is even built.
            @event.CreatorId = _connection.CurrentUser.UserId;

            // The Do side effect runs only when the post's result is emitted, so the caller's
            // EventId changes only after the returned observable is subscribed and the client
            // answers; the returned entity is then replaced by Unit.
            return _client.PostAsync(new Entities.Event
                                 {
                                     EventID = @event.EventId,
                                     Name = @event.Name,
                                     Description = @event.Description,
                                     EndDate = @event.EndDate,
                                     CreatorID =  @event.CreatorId
                                 })
                          .Do(newEvent => @event.EventId = newEvent.EventID)
                          .Select(newEvent => Unit.Default);
        }

        public IObservable<Unit> Update(Even @event)
        {
            if (@event == null)
                throw new ArgumentNullException("event");

            // The id is formatted with the invariant culture for the request key, and CreatorId is
            // sent as the caller has it, unlike Insert which resets it.
            return _client.PutAsync<Entities.Event>(@event.EventId.ToString(CultureInfo.InvariantCulture), new Entities.Event()
                                                                                                            {
                                                                                                                EventID = @event.EventId,
                                                                                                                Name = @event.Name,
                                                                                                                Description = @event.Description,
                                                                                                                EndDate = @event.EndDate,
                                                                                                                CreatorID = @event.CreatorId
                                                                                                            });
        }

        public IObservable<Even> All()
        {
            // Every event triggers its own blocking user lookup, so N events mean N lookups done
            // one after another on the thread delivering results.
            return _client.Query<Entities.Event>()
                          .Async()
                          .Select(e => new Even
                          {
                              EventId = e.EventID,
                              Name = e.Name,
                              Description = e.Description,
                              EndDate = e.EndDate,
                              CreatorId = e.CreatorID,
                              Creator = _connection.Users.Get(e.CreatorID).Wait()
                          });
        }

        public IObservable<Unit> Delete(int id)
        {
            // Uses the same invariant-culture key format as Update.
            return _client.DeleteAsync<Entities.Event>(id.ToString(CultureInfo.InvariantCulture));
        }
    }
}
