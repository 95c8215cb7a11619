/*
 * Adapts the remote client's role, customer and user queries into model objects, each returned as
 * an observable built from _client.Query<T>().Async() and projected through a mapping. Single-item
 * lookups (GetRole, GetCustomer, Get) do not query by key: they re-run the whole query and filter
 * the results by id. LoadAvatar fetches an image entity for a user id and exposes only its stream.
 * Insert, Update and Delete throw NotSupportedException, so only the read half of the CRUD
 * contract is available here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using EvbeVel.Client;
using EasyProjects.ClientModel.Entities;
using StreamEntity = EasyProjects.ClientModel.Entities.StreamEntity;

namespace Evtalix.Services.EasyProjects
{
    public class UserService : IUserService
    {
        /// <summary>
        /// Injected client through which every query and avatar fetch in this class goes.
        /// </summary>
        readonly IEasyProjectsClient _client;
        private List<Evtalix.Model.Role> _roles;

        public virtual IObservable<Model.Role> GetRoles()
        {
            return _client.Query<global::EasyProjects.ClientModel.Entities.Role>()
                .Async()
                .Select(MapRoleToModel);
        }

        public Model.Role GetRole(int id)
        {
            // The blocking SingleOrDefault waits for the full role query to finish. It returns
            // null when no role has the id and throws if two roles share it.
            return GetRoles().SingleOrDefault(r => r.RoleId == id);
        }

        private Model.Role MapRoleToModel(global::EasyProjects.ClientModel.Entities.Role role)
        {
            return new Model.Role
            {
                RoleId = role.RoleID,
                Name = role.Name,
                Description = role.Description,
                CanCreateProjects = role.CanCreateProjects
            };
        }

        public UserService(IEasyProjectsClient client)
        {
            _roles = new List<Model.Role>();
            _client = client;
        }

        public virtual IObservable<Model.Customer> GetCustomers()
        {
            // The stopwatch is stopped before anyone subscribes to the result. The logged time
            // therefore covers only building the pipeline, not receiving customers.
            var stopWatch = System.Diagnostics.Stopwatch.StartNew();
            var result = _client
                .Query<Customer>()
                .Async()
                .Select(MapCustomerToModel);

            stopWatch.Stop();
            System.Diagnostics.Debug.WriteLine(string.Format("UserService.GetCustomers {0}ms", stopWatch.ElapsedMilliseconds));
            return result;
        }

        public Model.Customer GetCustomer(int id)
        {
            // Blocks like GetRole: null for an unknown id, and an exception if the id matches more
            // than one customer.
            return GetCustomers().SingleOrDefault(o => o.CustomerId == id);
        }

        private Evtalix.Model.Customer MapCustomerToModel(Customer customer)
        {
            return new Evtalix.Model.Customer
            {
                CustomerId = customer.CustomerID,
                Name = customer.Name,
                Enabled = customer.Enabled,
                Description = customer.Description,
                Address1 = customer.Address1,
                Address2 = customer.Address2,
                City = customer.City,
                State = customer.State,
                Country = customer.Country,
                PostalCode = customer.PostalCode,
                Phone1 = customer.Phone1,
                Phone2 = customer.Phone2,
                Fax = customer.Fax,
                HourlyRate = customer.HourlyRate,
                LastModificationDate = customer.LastModificationDate
            };
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger("UserService");

        public IObservable<Stream> LoadAvatar(int userId)
        {
            Logger.Debug("Load avatar for {0}", userId);
            // The cast assumes the fetched AvatarImage is a StreamEntity. A failed cast surfaces
            // as an error on the returned observable.
            return _client.GetAsync<AvatarImage>(userId)
                .Select(img => ((StreamEntity) img).Stream);
        }

        public IObservable<Model.User> Get(int userId)
        {
            // Non-blocking: emits each matching user. An unknown id simply completes with no items
            // rather than raising an error.
            return All().Where(u => u.UserId == userId);
        }

        public IObservable<Model.User> All()
        {
            var stopWatch = System.Diagnostics.Stopwatch.StartNew();
            var result = _client
                .Query<User>()
                .Async()
                .Select(user => new Model.User
                {
                    UserId = user.UserID,
                    Name = user.Name,
                    EMail = user.EMail,
                    IsAvatarEmpty = user.IsAvatarEmpty,
                    CustomerId = user.CustomerID,
                    RoleId = user.RoleID
                });
            stopWatch.Stop();
            System.Diagnostics.Debug.WriteLine(string.Format("UserService.All {0}ms", stopWatch.ElapsedMilliseconds));
            return result;
        }

        public IObservable<System.Reactive.Unit> Insert(Model.User obj)
        {
            // Write operations are not offered here. Callers must not invoke Insert, Update or
            // Delete on this service.
            throw new NotSupportedException();
        }

        public IObservable<System.Reactive.Unit> Update(Model.User obj)
        {
            throw new NotSupportedException();
        }

        public IObservable<System.Reactive.Unit> Delete(int id)
        {
            throw new NotSupportedException();
        }
    }
}
