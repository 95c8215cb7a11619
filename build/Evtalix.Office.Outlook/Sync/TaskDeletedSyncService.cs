/*
 * Removes Outlook tasks and task calendar items whose ids the connection no longer reports, and on
 * Redmine also removes saved queries the connection no longer returns. Sync first fetches the
 * known task ids, then does all Outlook work inside the application dispatcher, comparing ids
 * after both sides are passed through ToId. A failed delete is logged and the loop moves on to the
 * next id. Cancellation is checked after the scan and after each delete step, and the projects
 * folder and, when queries are handled, the queries folder are marked unmovable at the end.
 */
namespace Evtalix.Office.Outlook.Sync
{
    using Evtalix.Framework;
    using Evtalix.Framework.Licensing;
    using Evtalix.Office.Outlook.Extensions;
    using Evtalix.Office.Outlook.Properties;
    using Evtalix.Services;
    using NLog;
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class TaskDeletedSyncService : QuickSyncServiceBase
    {
        static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Factory for the connection, awaited in both Sync and SyncDeletedQuerys.
        /// </summary>
        readonly Func<Task<IConnection>> _conFunc;
        public TaskDeletedSyncService(Func<Task<IConnection>> _conFunc)
        {
            this._conFunc = _conFunc;
        }

        public override string Name => OlResx.SyncService_Progress_DeletedItems;
        public override SyncFrequency Frequency => SyncFrequency.Sometime;
        public override bool IsEnabled => AddinSettings.IsSyncTasks;

        public override async Task Sync(CancellationToken ts)
        {
            _logger.Info("Checking for deleted items...");

            var mytasks = await (await _conFunc()).Sync.GetExistedTaskIds();
            await _logger.DoInApplicationDispatcherAsync(async () =>
            {
                _logger.Info("Scanning outlook items...");
                // Distinct keeps an id that appears on several items from being deleted twice; for
                // example, Outlook ids A, A and B with the server reporting only A leave B alone
                // to delete.
                var oitems = (await _outlookConnection.Tasks.AllAsync()).Select(t => t.EntityId.ToId()).Distinct().ToList();
                OutlookExtensions.ReleaseCOMObjects();
                ts.ThrowIfCancellationRequested();

                foreach (var tid in oitems.Where(tid => !mytasks.Any(ti => ti.Id.ToId() == tid)))
                {
                    // The setting is read again for each item, so turning it off during a run
                    // stops further task deletes while calendar deletes may go on.
                    if (AddinSettings.IsSyncTasks)
                    {
                        try
                        {
                            await _outlookConnection.Tasks.Delete(tid);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex, $"An exception has occurred while deleting item. ID:{tid}.");
                        }
                    }
                    ts.ThrowIfCancellationRequested();
                    if (AddinSettings.IsSyncCalendarByTask)
                    {
                        try
                        {
                            await _outlookConnection.TaskCalendar.Delete(tid);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex, $"An exception has occurred while deleting calendar item. ID:{tid}.");
                        }
                    }

                    ts.ThrowIfCancellationRequested();
                }

                if (ProductInfo.Current.IsRedmine)
                {
                    await SyncDeletedQuerys(ts);
                }

                _outlookConnection.Store.RootFolder.Projects.Unmovable();

                _logger.Info("Deleted items sync completed.");
            }, "Sync");
        }

        public async Task SyncDeletedQuerys(CancellationToken ts)
        {
            var conn = await _conFunc();
            if (conn.Sync.GetQueries != null)
            {
                _logger.Info("Checking for deleted queries...");
                // When IsSyncQueries is off, the known list is empty, so every query name found in
                // Outlook counts as deleted.
                var knownQueries = AddinSettings.IsSyncQueries ? await conn.Sync.GetQueries() : new System.Collections.Generic.List<Model.Query>();
                _logger.Info("Scanning queries ...");
                var queriesinbox = _outlookConnection.Queries.Queries();
                OutlookExtensions.ReleaseCOMObjects();
                ts.ThrowIfCancellationRequested();
                // Queries are matched by name only.
                var deleteds = queriesinbox.Where(name => !knownQueries.Any(q => q.Name == name));
                foreach (var item in deleteds)
                {
                    _outlookConnection.Queries.DeleteQuery(item);
                }

                _outlookConnection.Store.RootFolder.Queries.Unmovable();
                _logger.Info("Deleted queries sync completed.");
            }
        }
    }
}
