/*
 * Declares user lookups beyond IDataService<User>: roles, customers and avatar streams.
 */
using ReactiveUI;
using Evtalix.Model;
using System.IO;
using System;

namespace Evtalix.Services
{
    public interface IUserService : IDataService<User>
    {
        IObservable<Role> GetRoles();

        Role GetRole(int id);

        IObservable<Customer> GetCustomers();

        Customer GetCustomer(int id);

        IObservable<Stream> LoadAvatar(int userId);
    }
}
