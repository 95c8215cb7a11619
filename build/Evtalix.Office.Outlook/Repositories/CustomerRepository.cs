/*
 * Provides the Outlook side of customer syncing by overriding the base repository's hooks. Each
 * new customer becomes one contact in the root Customers folder, stamped with the customer message
 * class from the product info. Lookups walk that folder and its subfolders and wrap contact items
 * in adapters. GetFieldIdName names the id field, and Map copies the customer's fields onto the
 * adapter.
 */
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Model;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Services;
using NLog;
using Framework = Evtalix.Framework;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Repositories
{
    /// <summary>
    /// Mirrors customers as contacts in the store's Customers folder tree.
    /// </summary>
    public class CustomerRepository : OutlookRepositoryBase<Customer, ICustomerAdapter>, ICustomerRepository
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Read by every member that needs the customer message class, so new items and adapters
        /// get the same class.
        /// </summary>
        private readonly Framework.Licensing.IProductInfo _info;

        public override string MessageClass => _info.CustomerMessageClass;

        public CustomerRepository(OutlookConnection outlookConnection, Framework.Licensing.IProductInfo info)
            : base(outlookConnection)
        {
            _info = info;
            Logger.Trace($"Initialized.");
        }

        protected override ICustomerAdapter CreateAdapter(object item)
        {
            // Any contact item is wrapped; the message class goes to the adapter.
            if (item is Microsoft.Office.Interop.Outlook.ContactItem oli)
                return new CustomerAdapter(oli, _info.CustomerMessageClass);
            // Other item types in the folder tree, such as distribution lists, get no adapter.
            return null;
        }

        protected override Task<System.Collections.Generic.List<object>> CreateItems(Customer entity)
        {
            // New customers always go to the root Customers folder, even though lookups also
            // search its subfolders.
            var parent = _outlookConnection.Store.RootFolder.Customers;
            var item =
                _outlookConnection.Store.CreateItem<Microsoft.Office.Interop.Outlook.ContactItem>(parent,
                    _info.CustomerMessageClass);
            // The list is already complete here, so the task is returned already finished.
            return Task.FromResult(new object[] { item }.ToList());
        }

        protected override System.Collections.Generic.IEnumerable<IFolder> EnumerateFolders()
        {
            // Searches the Customers folder and its subfolders when looking items up.
            return _outlookConnection.Store.RootFolder.Customers.TraverseFolder();
        }

        protected override string GetFieldIdName()
        {
            // Names the field that Map fills with the customer id.
            return CustomerAdapter.PropertyID;
        }

        protected override void Map(Customer entity, ICustomerAdapter adapter)
        {
            // Stores the id as it is, without the ToId conversion the other repositories use.
            adapter.CustomerId = entity.Id;
            adapter.Name = entity.Name;
            adapter.Description = entity.Description;
            adapter.Address1 = entity.Address1;
            adapter.Address2 = entity.Address2;
            adapter.City = entity.City;
            adapter.State = entity.State;
            adapter.Country = entity.Country;
            adapter.PostalCode = entity.PostalCode;
            adapter.Phone1 = entity.Phone1;
            adapter.Phone2 = entity.Phone2;
            adapter.Fax = entity.Fax;
        }
    }
}
