/*
 * Runs a one-way import. A subclass supplies the entity list through All and a write-only Outlook
 * repository, and Sync fetches the list and writes each entity through Repository.Update while
 * reporting progress. The write loop and OnSyncPreCompleted run in the delegate passed to
 * DoInApplicationDispatcherAsync, and the loop sits inside the scope returned by
 * UnReadSuppressor.SuppressFor. A failed item is counted and logged, and the loop continues.
 * Cancellation is checked before the fetch and after each item, and the OnSyncCompleted hooks run
 * only when nothing escaped the run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Framework;
using Evtalix.Model.Adapters;
using Evtalix.Model.Base;
using Evtalix.Office.Outlook.Repositories;
using static Evtalix.Office.Outlook.Suppressor;
using EntityBase = Evtalix.Model.Base.EntityBase;

namespace Evtalix.Office.Outlook.Sync
{
    public abstract class ImportServiceImpl<TEntity, TAdapter> : QuickSyncServiceBase
        where TEntity : EntityBase
        where TAdapter : IEntityAdapter
    {
        protected abstract IOutlookWriteOnlyRepository<TEntity, TAdapter> Repository { get; }

        /// <summary>
        /// Built from the generic arguments, e.g. ImportServiceImpl&lt;Message,PostAdapter&gt;;
        /// each closed generic type has its own static field and so logs under its own name.
        /// </summary>
        private static readonly NLog.ILogger _logger 
            = NLog.LogManager.GetLogger($"{nameof(ImportServiceImpl<TEntity, TAdapter>)}<{typeof(TEntity).Name},{typeof(TAdapter).Name}>");

        protected abstract Task<System.Collections.Generic.IList<TEntity>> All();

        /// <summary>
        /// The default is an empty ProgressInfo; override this to prefill fields before the first
        /// report.
        /// </summary>
        protected virtual ProgressInfo GetProgressInfo()
        {
            return new ProgressInfo();
        }

        public override async Task Sync(CancellationToken ts)
        {
            var syncProgressInfo = GetProgressInfo();
            progress.Report(syncProgressInfo);
            // A token that is already cancelled stops the run before All() makes any remote fetch.
            ts.ThrowIfCancellationRequested();

            var entities = await All().ConfigureAwait(true);
            // For example, 10 fetched entities give Total 10, and Processed then climbs from 1 to
            // 10 as items are written.
            syncProgressInfo.Total = entities.Count;
            syncProgressInfo.Completed = false;
            progress.Report(syncProgressInfo);


            await _logger.DoInApplicationDispatcherAsync(async () =>
                {
                    using (UnReadSuppressor.SuppressFor(Repository))
                    {
                        foreach (var e in entities)
                        {
                            try
                            {
                                // Incremented before Update is attempted, so a failing item is
                                // counted both here and in ErrorsCount; 10 items with 2 failures
                                // give InsertedCount 10 and ErrorsCount 2.
                                syncProgressInfo.InsertedCount++;

                                await Repository.Update(e).ConfigureAwait(true);
                            }
                            catch (Exception ex)
                            {
                                syncProgressInfo.ErrorsCount++;
                                _logger.Error(ex, $"An exception has occurred while importing {e}.");
                            }

                            syncProgressInfo.Processed++;
                            progress.Report(syncProgressInfo);
                            // Checked after the report, so the item just handled appears in
                            // progress before OperationCanceledException escapes and skips every
                            // remaining hook.
                            ts.ThrowIfCancellationRequested();
                        }
                    }

                    // Still inside the delegate, but after the suppression scope has been
                    // disposed.
                    await OnSyncPreCompleted(entities, syncProgressInfo).ConfigureAwait(true);
                }
            ).ConfigureAwait(true);

            syncProgressInfo.Completed = true;
            progress.Report(syncProgressInfo);
            _logger.Info($"{GetType().Name} import completed");

            // The list overload runs first, then the parameterless one.
            OnSyncCompleted(entities);
            OnSyncCompleted();
        }


        protected virtual Task OnSyncPreCompleted(System.Collections.Generic.IList<TEntity> entities,
                                                  ProgressInfo syncProgressInfo)
        {
            return Task.FromResult(true);
        }

        protected virtual void OnSyncCompleted(System.Collections.Generic.IList<TEntity> entities)
        {
        }

        protected virtual void OnSyncCompleted()
        {
        }
    }
}
