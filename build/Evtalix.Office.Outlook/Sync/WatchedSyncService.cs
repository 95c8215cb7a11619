/*
 * Reconciles Outlook's watched-task items with the server's list of watched task ids. It collects
 * the distinct entity ids present in Outlook and deletes those the server no longer lists. Ids the
 * server lists but Outlook lacks are passed to TaskSyncService, one at a time.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evtalix.Model;
using Evtalix.Office.Common.Wrappers;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Office.Outlook.Properties;
using Evtalix.Services;
using NLog;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Sync
{
    public class WatchedSyncService : QuickSyncServiceBase
    {
        private static readonly ILogger _logger = LogManager.GetLogger("WatchedSyncService");
        private readonly Func<Task<IConnection>> _conFunc;
        private readonly TaskSyncService _taskSyncService;

        public override SyncFrequency Frequency => SyncFrequency.Everytime;

        public WatchedSyncService(Func<Task<IConnection>> _conFunc, TaskSyncService taskSyncService)
        {
            this._conFunc = _conFunc;
            _taskSyncService = taskSyncService;
            // The service name shown for this sync is the watched folder's name.
            Name = FolderNames.MyWatchedFolderName;
        }


        public override bool IsEnabled => AddinSettings.IsSyncTasks;
        public override int Order => 950;

        public override async Task Sync(CancellationToken ts)
        {
            _logger.Info("Checking for watched items...");

            var con = await _conFunc();
            var sd = con.Sync;
            // Without a source for watched ids, the service only logs a warning and changes
            // nothing.
            if (sd.GetWatchedTaskIds == null)
            {
                _logger.Warn("SyncData.GetWatchedTaskIds is null");
                return;
            }

            var watchedTasks = await sd.GetWatchedTaskIds();
            _logger.Info("Scanning outlook watched items...");
            // Distinct collapses Outlook items sharing an entity id, so each id is handled once.
            var olTaskId = (await _outlookConnection.WatchedTasks.AllAsync()).Select(t => t.EntityId.ToId()).Distinct().ToList();

            ts.ThrowIfCancellationRequested();
            // For example, Outlook ids {1,2,3} and server ids {2,4} give removals {1,3} and
            // additions {4}.
            var removeTasks = olTaskId.Except(watchedTasks.Select(x => x.Id.ToId()));
            var watchAdded = watchedTasks.Select(x => x.Id.ToId()).Except(olTaskId);

            // Each failed deletion is logged and skipped; cancellation is checked after every id.
            foreach (var removed in removeTasks)
            {
                try
                {
                    await _outlookConnection.WatchedTasks.Delete(removed);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, $"An exception has occurred while deleting watched item. ID:{removed}.");
                }

                ts.ThrowIfCancellationRequested();
            }

            // Each newly watched id is synced through SyncTaskAsync with true as its second
            // argument.
            foreach (var task in watchAdded) await _taskSyncService.SyncTaskAsync(task, true);

            _logger.Info("Watched items sync completed.");
        }
    }
}
