using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Model;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Services;
using NLog;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Repositories
{
    /// <summary>
    /// Mirrors users as contacts in the store's contact folder tree, with the avatar as contact
    /// picture.
    /// </summary>
    public class ContactRepository : OutlookRepositoryBase<User, IContactAdapter>, IContactRepository
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly Framework.Licensing.IProductInfo _info;

        /// <summary>
        ///     Creates a new instance of the <see cref="ContactRepository" />.
        /// </summary>
        /// <param name="outlookConnection">The outlook connection.</param>
        /// <param name="info">The product info.</param>
        public ContactRepository(OutlookConnection outlookConnection, Framework.Licensing.IProductInfo info)
            : base(outlookConnection)
        {
            _info = info;
            Logger.Trace($"Initialized.");
        }

        public override string MessageClass => _info.UserMessageClass;

        protected override async Task BeforeItemCreated(User entity, IContactAdapter adapter)
        {
            // Base runs first, then the picture is attached before the item is first saved.
            await base.BeforeItemCreated(entity, adapter);

            await AddPicture(entity, adapter);
        }

        protected override async Task BeforeItemUpdated(User entity, IContactAdapter adapter)
        {
            await base.BeforeItemUpdated(entity, adapter);

            // The old picture is removed first so an updated user, or one whose avatar is now
            // gone, keeps no stale picture.
            adapter.RemovePicture();
            await AddPicture(entity, adapter);
        }

        /// <summary>
        ///     Creates the adapter for the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The adapter.</returns>
        protected override IContactAdapter CreateAdapter(object item)
        {
            if (item is Microsoft.Office.Interop.Outlook.ContactItem oli)
                return new ContactAdapter(oli, _info.UserMessageClass);
            return null;
        }

        /// <summary>
        ///     Creates the item.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>The item.</returns>
        protected override Task<System.Collections.Generic.List<object>> CreateItems(User entity)
        {
            var parent = _outlookConnection.Store.RootFolder.Contacts;
            var item =
                _outlookConnection.Store.CreateItem<Microsoft.Office.Interop.Outlook.ContactItem>(parent,
                    _info.UserMessageClass);
            return Task.FromResult(new object[] { item }.ToList());
        }

        protected override System.Collections.Generic.IEnumerable<IFolder> EnumerateFolders()
        {
            return _outlookConnection.Store.RootFolder.Contacts.TraverseFolder();
        }

        /// <summary>
        ///     Gets the name of the field that holds the id.
        /// </summary>
        /// <returns>The field name.</returns>
        protected override string GetFieldIdName()
        {
            return ContactAdapter.PropertyID;
        }

        /// <summary>
        ///     Maps the user to the contact item.
        /// </summary>
        /// <param name="entity">The user.</param>
        /// <param name="adapter">The contact item to map to.</param>
        protected override void Map(User entity, IContactAdapter adapter)
        {
            adapter.Name = entity.Name;
            adapter.CustomerName = entity.CustomerName;
            adapter.RoleName = entity.RoleName;
            adapter.EMail = entity.EMail;
            adapter.UserId = entity.Id.ToId();
        }

        /// <summary>
        /// The adapter only takes pictures from a file path, so the avatar bytes go through a temp
        /// file named with a fresh GUID so concurrent calls cannot collide.
        /// </summary>
        private async Task AddPicture(User user, IContactAdapter adapter)
        {
            if (user.Avatar == null) return;

            Logger.Debug("Saving avatar picture to the Outlook contact {0}", user.Name);

            var tempFile = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.png");
            try
            {
                var bytes = await user.Avatar;
                // An avatar task that gives null or no bytes adds no picture; the finally block
                // still runs.
                if (bytes == null || bytes.Length == 0) return;
                File.WriteAllBytes(tempFile, bytes);
                
                adapter.AddPicture(tempFile);
                adapter.AddBusinessCardLogoPicture(tempFile); // So Business Cards can use the Logo Field
            }
            finally
            {
                // Runs on every path, including the early return before the file is written.
                File.Delete(tempFile);
            }
        }
    }
}
