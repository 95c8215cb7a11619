/*
 * Adds deletion to an import. After the fetched entities are written, OnSyncPreCompleted lists
 * everything held by FullRepository and deletes each stored entity id missing from the fetched
 * batch. Deletions go through _outlookConnection.Calendar.Delete and are tallied in DeletedCount
 * or ErrorsCount, with a progress report after each one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Model.Adapters;
using Evtalix.Model.Base;
using Evtalix.Office.Outlook.Repositories;
using static Evtalix.Office.Outlook.Suppressor;
using Evtalix.Services;

namespace Evtalix.Office.Outlook.Sync
{
    public abstract class SyncByAllServiceImpl<TEntity, TAdapter> : ImportServiceImpl<TEntity, TAdapter>
        where TEntity : EntityBase
        where TAdapter : IEntityAdapter
    {
        protected abstract IOutlookRepository<TEntity, TAdapter> FullRepository { get; }

        /// <summary>
        /// The same repository object serves as the write-only Repository used by the base import
        /// loop.
        /// </summary>
        protected override IOutlookWriteOnlyRepository<TEntity, TAdapter> Repository => FullRepository;

        private static readonly NLog.ILogger _logger 
            = NLog.LogManager.GetLogger($"{nameof(SyncByAllServiceImpl<TEntity, TAdapter>)}<{typeof(TEntity).Name},{typeof(TAdapter).Name}>");

        protected override async Task OnSyncPreCompleted(IList<TEntity> entities, ProgressInfo syncProgressInfo)
        {
            // Distinct makes an id that appears on several stored items produce a single delete
            // attempt.
            var eventsToRemove = (await FullRepository.AllAsync())
                                .Select(t => t.EntityId.ToId())
                                .Distinct()
                                .ToList();
            
            // For example, stored ids 1, 2 and 3 with fetched ids 2 and 3 delete only 1; an empty
            // fetch deletes every stored id.
            foreach (int eventToRemove in eventsToRemove.Where(id => entities.All(x => x.Id.ToId() != id)))
            {
                try
                {
                    // Counted before Delete runs, so a failed delete is tallied both here and in
                    // ErrorsCount.
                    syncProgressInfo.DeletedCount++;
                    await _outlookConnection.Calendar.Delete(eventToRemove).ConfigureAwait(true);
                }
                catch (System.Exception ex)
                {
                    syncProgressInfo.ErrorsCount++;
                    // Failures are logged at Trace level, while import failures in the base loop
                    // use Error.
                    _logger.Trace(ex, $"An exception has occurred while deleting item #{eventToRemove}.");
                }

                progress.Report(syncProgressInfo);
            }
        }
    }
}
