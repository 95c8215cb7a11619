/*
 * Reads, looks up and deletes Outlook items that are linked to entities by a numeric id stored in
 * a user-defined field, searching the folders a subclass names. AllAsync and Delete(int) run on
 * the application dispatcher and pass the folder EntryIDs, the store id, the field's DASL name and
 * MessageClass to the connection's Service. Get scans each folder separately on the background
 * dispatcher, using a bracketed field-name filter instead of DASL. Before scanning, GetInFolderSTA
 * adds the id field to the folder if the folder lacks it. Every item found is wrapped through
 * CreateAdapter, which the write-only base declares.
 */
using Evtalix.Framework;
using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Model.Base;
using Evtalix.Office.Common.Wrappers;
using Evtalix.Office.Outlook.Events;
using static Evtalix.Office.Outlook.Suppressor;
using Evtalix.Services;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using Microsoft.Office.Interop.Outlook;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Repositories
{
    public abstract partial class OutlookRepositoryBase<T, TAdapter> : OutlookWriteOnlyRepositoryBase<T, TAdapter>, IOutlookRepository<T, TAdapter> 
                                                                where T : EntityBase, new()
                                                                where TAdapter : IEntityAdapter
    {
        /// <summary>
        /// Because the field is static in a generic class, each closed T/TAdapter pair gets its own
        /// logger, for example "OutlookRepository&lt;Foo,FooAdapter&gt;".
        /// </summary>
        private static readonly Logger Logger = LogManager.GetLogger("OutlookRepository<" + typeof(T).Name + "," + typeof(TAdapter).Name + ">");

        protected OutlookRepositoryBase(OutlookConnection outlookConnection) : base(outlookConnection)
        {
        }

        protected abstract string GetFieldIdName();

        /// <summary>
        /// The folders whose items this repository keeps: lookups, listing and deletes search them.
        /// </summary>
        protected abstract IEnumerable<IFolder> EnumerateFolders();

        public abstract string MessageClass { get; }

        /// <summary>
        /// Returns an empty list if enumeration fails, because ret is replaced only after the
        /// service call succeeds.
        /// </summary>
        public async Task<IList<EntryWrapper>> AllAsync()
        {
            var ret = new List<EntryWrapper>();

            await Logger.DoInApplicationDispatcherAsync(() =>
                                                        {
                                                            try
                                                            {
                                                                var folderIds = EnumerateFolders().ToList().Select(x => x.EntryID);
                                                                var result = _outlookConnection.Service.GetInFolders(_outlookConnection.Store.StoreId, folderIds, GetFieldIdDasl(), MessageClass);
                                                                ret = result.ToList();
                                                            }
                                                            catch (COMException ex)
                                                            {
                                                                // A COM failure is only logged, and the caller gets
                                                                // the empty list.
                                                                Logger.Error(ex, "An error while enumerating items.");
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                // Any other failure asks the user whether to
                                                                // resynchronize; choosing OK publishes a
                                                                // ResetStoreRequest on a background thread. Errors
                                                                // raised while showing the prompt are logged and
                                                                // swallowed, so AllAsync itself does not throw here.
                                                                try
                                                                {
                                                                    Logger.Error(ex, "An error while enumerating items.");

                                                                    var res = IoC.Get<IMessageService>().Show("An error occurred while accessing the add-in data store. Press OK to resynchronize add-in data.", Framework.Licensing.ProductInfo.Current.ProductName, MessageButton.OKCancel, MessageImage.Warning);
                                                                    if (res == MessageResult.OK)
                                                                        _outlookConnection._eventAggregator.PublishOnBackgroundThread(new ResetStoreRequest());
                                                                }
                                                                catch (Exception ex2)
                                                                {
                                                                    Logger.Error(ex2, "An error while confirming store reset.");
                                                                }
                                                            }
                                                        }
                                                        , "AllAsync");

            return ret;
        }

        public Task Delete(int id)
        {
            // An id that IsEmptyId rejects finishes at once with a completed task, and no
            // dispatcher work or service call happens.
            if(id.IsEmptyId())
                return Task.FromResult(0);

            return Logger.DoInApplicationDispatcherAsync(() =>
                                                         {
                                                             // Suppressor.Global is held for this id only for the
                                                             // duration of the service delete, and disposal ends
                                                             // it.
                                                             using (Suppressor.Global.SuppressFor(id))
                                                             {
                                                                 _outlookConnection.Service.DeleteEntityInFolders(_outlookConnection.Store.StoreId, EnumerateFolders().Select(x => x.EntryID), GetFieldIdDasl(), MessageClass, id);
                                                             }
                                                         }
                                                         , nameof(Delete)
            );
        }

        /// <summary>
        /// Removes one known entry directly by its EntryID. It does not search folders, does not
        /// take a suppression scope and does not hop onto a dispatcher, unlike Delete(int).
        /// </summary>
        internal void Delete(TAdapter entity)
        {
            Logger.Trace("Deleting item #{0}", entity.Id);
            _outlookConnection.Service.DeleteEntry(_outlookConnection.Store.StoreId, new[] { entity.EntryID });
        }

        public override IEnumerable<TAdapter> Get(int id)
        {
            // Merges the matches from every folder, drops null adapters and materializes the list,
            // so all folders are scanned during this call.
            return EnumerateFolders().SelectMany(f => GetInFolder(f, id)).Where(a => a != null).ToList();
        }

        protected string GetFilterByIDString(int id)
        {
            return $"[{GetFieldIdName()}] = {id}";
        }

        protected virtual OlUserPropertyType GetFieldIdType()
        {
            return OlUserPropertyType.olInteger;
        }

        protected virtual string GetFieldIdDasl()
        {
            // The last segment depends on the id type: olText gives one tag, and every other type,
            // including the default olInteger, gives the other. AllAsync and Delete(int) use this
            // DASL name, while GetInFolderSTA filters with GetFilterByIDString.
            return $"http://schemas.microsoft.com/mapi/string/{{00020329-0000-0000-C000-000000000046}}/{GetFieldIdName()}/{(GetFieldIdType() == OlUserPropertyType.olText ? "0x0000001F" : "0x00000003")}";
        }

        protected virtual IEnumerable<TAdapter> GetInFolder(IFolder folder, int id)
        {
            IList<TAdapter> result = new List<TAdapter>();

            // result is read right after this call, so the method relies on the delegate having
            // run by then. Otherwise the empty list set above is returned.
            Logger.DoInBackgroundApplicationDispatcher(()
                => { result = GetInFolderSTA(folder, id); }, "GetInFolder"
            );

            return result;
        }

        protected IList<TAdapter> GetInFolderSTA(IFolder folder, int id)
        {
            IList<TAdapter> result = null;

            var fieldIdName = GetFieldIdName();
            try
            {
                // The id field must exist on the folder before the filter can use it. A field name
                // that is null or empty skips this step.
                if (!fieldIdName.IsNullOrEmpty())
                {
                    var e = folder.UserDefinedProperties;
                    if (e == null || e.All(x => x != fieldIdName))
                        OlApplicationWrapper.Instance.AddFolderProperty(folder, fieldIdName, GetFieldIdType());
                }
            }
            catch (Exception ex2)
            {
                // Failure to add the field is logged at Debug only, and the search below still
                // runs.
                Logger.Debug(ex2, "An error occurred while adding id field into folder '" + folder.Name + "'.");
            }

            try
            {
                // For example, a field name "X" and id 42 give the filter "[X] = 42".
                var filter = GetFilterByIDString(id);
                result = OlApplicationWrapper.Instance.GetInFolder(folder, filter).Select(x => CreateAdapter((object)x)).ToList();
            }
            catch (COMException ex)
            {
                // A COM failure leaves result null, which the line below turns into an empty list;
                // other exception types propagate to the caller.
                Logger.Debug(ex, $"An exception occurred while scanning folder '{folder.Name}' for item #{id}.");
            }

            return result ?? new List<TAdapter>();
        }
    }
}
