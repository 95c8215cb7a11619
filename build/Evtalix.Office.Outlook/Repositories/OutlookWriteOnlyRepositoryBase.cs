/*
 * Writes entities into Outlook items through adapters. Update moves onto the application
 * dispatcher and runs UpdateInternal. UpdateInternal gets the existing adapters with Get, and
 * CreateMissingItems adds new ones built by CreateItems and CreateAdapter when none carries the
 * entity's id. Each adapter is then mapped, passed to a create or update hook, saved and given its
 * UnRead state. All of this happens inside a Suppressor.Global scope for the entity's id.
 * Subclasses supply CreateAdapter, CreateItems and Map, and may override Get, SaveItem and the
 * hooks.
 */
using Evtalix.Framework;
using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Model.Base;
using static Evtalix.Office.Outlook.Suppressor;
using Evtalix.Services;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Repositories
{
    public abstract class OutlookWriteOnlyRepositoryBase<T, TAdapter> : IOutlookWriteOnlyRepository<T, TAdapter>
        where T : EntityBase, new()
        where TAdapter : IEntityAdapter

    {
        private static readonly Logger Logger = LogManager.GetLogger("Repository<" + typeof(T).Name + ">");
        /// <summary>
        /// This connection is shared with derived classes, which reach Service and Store through
        /// it.
        /// </summary>
        protected readonly OutlookConnection _outlookConnection;

        protected OutlookWriteOnlyRepositoryBase(OutlookConnection outlookConnection)
        {
            _outlookConnection = outlookConnection;
        }


        /// <summary>
        /// With this default, CreateMissingItems never finds a match, so every Update creates new
        /// items.
        /// </summary>
        public virtual IEnumerable<TAdapter> Get(int i)
        {
            yield break;
        }

        public virtual IEnumerable<TAdapter> Get(T entity)
        {
            return Get(entity.Id.ToId());
        }

        protected abstract TAdapter CreateAdapter(object item);

        /// <summary>
        /// The items list is the caller's own list, which is why new adapters appended here are
        /// mapped and saved by UpdateInternal in the same pass.
        /// </summary>
        protected virtual async Task CreateMissingItems(T entity, IList<TAdapter> items)
        {
            if (items.Any(x => x.Id == entity.Id.ToId()))
                return;

            //create new item if not present
            foreach (var e in await CreateItems(entity))
            {
                var adapter = CreateAdapter(e);
                items.Add(adapter);
            }
        }

        protected abstract Task<List<object>> CreateItems(T entity);

        public Task Update(T entity)
        {
            return Logger.DoInApplicationDispatcherAsync(() =>
                {
                    // The delegate returns UpdateInternal's task, so the awaited work belongs to
                    // the dispatcher call, which is labelled with this method's name.
                    return UpdateInternal(entity);
                }
                , MethodBase.GetCurrentMethod().Name
            );
        }

        #region protected

        protected abstract void Map(T entity, TAdapter adapter);

        protected virtual async Task UpdateInternal(T entity)
        {
            // An entity without IHasLastModificationDate gives null here, which disables both the
            // skip check and the time details in the log lines.
            var lastModifiedEntity = entity as IHasLastModificationDate;
            var items = Get(entity).ToList();

            await CreateMissingItems(entity, items);

            // The count is taken after missing items are added. It only decides whether log lines
            // carry a "/n" position.
            var count = items.Count;

            DateTime? entityTime = null;

            using (Suppressor.Global.SuppressFor(entity.Id.ToId()))
            {
                // updated is the 1-based position of the current item in log lines. It advances
                // once on every path through the loop, whether the item is skipped, succeeds or
                // throws.
                var updated = 1;
                foreach (var item in items)
                {
                    try
                    {
                        entityTime = (item as IAdapterHasLastModificationDate)?.LastModificationDate;

                        // The item is skipped when both dates are set, the entity date is not
                        // MinValue and the two differ by less than one second. For example,
                        // 10:00:00.4 against 10:00:00.9 is 0.5 s apart, so the item is left
                        // untouched.
                        if (lastModifiedEntity != null
                            && entityTime != null
                            && lastModifiedEntity.LastModificationDate.GetValueOrDefault(DateTime.MinValue) != DateTime.MinValue
                            && Math.Abs(lastModifiedEntity.LastModificationDate.Value.Subtract(entityTime.Value).TotalSeconds) < 1)
                        {
                            updated++;
                            continue;
                        }


                        //store created item information for notification
                        var created = item.UnRead || item.IsNewItem;

                        // Notifications are off only while Map assigns properties, and they are
                        // back on before the hooks and the save run.
                        item.IsNotifying = false;
                        Map(entity, item);
                        item.IsNotifying = true;

                        if (created)
                            await BeforeItemCreated(entity, item);
                        else
                            await BeforeItemUpdated(entity, item);

                        SaveItem(item);

                        //setting item state must go AFTER save because of the autofac proxies
                        item.UnRead = created
                                      & (item.ForceUnReadFalse == false
                                      && !UnReadSuppressor.IsSuppressedFor(this));


                        if (created)
                        {
                            if (lastModifiedEntity != null)
                                Logger.Info($"#{entity.Id}{(count > 1 ? "/" + updated : "")} created. entity time is {lastModifiedEntity.LastModificationDate}.");
                            else
                                Logger.Info($"#{entity.Id}{(count > 1 ? "/" + updated : "")} created.");
                        }
                        else
                        {
                            // Only updates get a post-save hook; created items have none.
                            AfterItemUpdated(entity, item);

                            if (lastModifiedEntity != null && entityTime != null && lastModifiedEntity.LastModificationDate != null)
                                Logger.Info($"#{entity.Id}{(count > 1 ? "/" + updated : "")} updated. entity time is {lastModifiedEntity.LastModificationDate}, item time is {entityTime}. diff is {Math.Abs(lastModifiedEntity.LastModificationDate.Value.Subtract(entityTime.Value).TotalSeconds)} seconds.");
                            else
                                Logger.Info($"#{entity.Id}{(count > 1 ? "/" + updated : "")} updated.");
                        }

                        entityTime = null;
                    }
                    catch (Exception ex2)
                    {
                        // A failing item is logged at Info and the loop moves on, so the remaining
                        // items are still written.
                        Logger.Info(ex2, $"An exception while updating an item linked with {entity}");
                    }

                    updated++;
                }
            }
        }

        /// <summary>
        /// Override this to change how an adapter is persisted; the default calls the adapter's own
        /// Save.
        /// </summary>
        protected virtual void SaveItem(TAdapter item)
        {
            item.Save();
        }

        protected virtual void AfterItemUpdated(T entity, TAdapter adapter)
        {
        }

        /// <summary>
        /// The default hooks do nothing and complete at once.
        /// </summary>
        protected virtual Task BeforeItemCreated(T entity, TAdapter adapter)
        {
            return Task.FromResult(true);
        }

        protected virtual Task BeforeItemUpdated(T entity, TAdapter adapter)
        {
            return Task.FromResult(true);
        }

        protected virtual void ValidateItem(T entity)
        {
            entity.Validate();
        }

        #endregion
    }
}
