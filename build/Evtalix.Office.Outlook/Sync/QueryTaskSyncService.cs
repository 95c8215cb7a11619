/*
 * Mirrors server query results into Outlook query folders. For each query it fetches the tasks,
 * stamps each one with the query's id and name, adds it to the connection's activity-name cache
 * and, when quick sync is on, writes it to Outlook. It then deletes the items in that query's
 * folder that the fetch did not return. The latest date returned across the queries is saved as
 * the last query-sync time.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evtalix.Framework.Settings;
using Evtalix.EasyProjects.Ui.Settings;
using Evtalix.Model;
using NLog;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Office.Outlook.Ui;
using Evtalix.Services;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Sync
{
	public class QueryTaskSyncService : QuickSyncServiceBase
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		private readonly Func<Task<IConnection>> _conFunc;
		private readonly ISettingsProvider<UiSettings> _uiSettingsProvider;

		public override SyncFrequency Frequency => SyncFrequency.Sometime;

		public QueryTaskSyncService(Func<Task<IConnection>> _conFunc, ISettingsProvider<UiSettings> uiSettingsProvider)
		{
			this._conFunc = _conFunc;
			_uiSettingsProvider = uiSettingsProvider;
			Name = Properties.OlResx.SyncService_Progress_Queries;
		}

		public override bool IsEnabled => AddinSettings.IsSyncQueries;

		public override int Order => 1010;

        /// <summary>
        /// Adds the activity's name entry to the connection's ActivityNames cache so later lookups
        /// can find it.
        /// </summary>
        private async Task UpdateInCache(Activity activity, IConnection connection)
        {
	        await connection.Cache.ActivityNames.AddVal(TaskNames.FromActivity(activity));
        }

        public override async Task Sync(CancellationToken ts)
		{
			var con = await _conFunc();
			var s = con.Sync;

			// A null or MinValue value means no earlier query sync is recorded, which switches on
			// the unread suppressor below.
			var refDate = AddinSettings.LastSuccessfullQueryTaskSync;
			_logger.Info($"Query Sync started for items modified since {refDate}.");

			var queries = await s.GetQueries();
			// Starts at UTC MinValue so that any later returned date replaces it. For example,
			// dates of 10:00 and 12:00 from two queries leave 12:00.
			DateTime? syncDate = DateTime.MinValue.ToUniversalTime();
			// The suppressor is scoped over the whole loop only on a first sync; otherwise the
			// using statement holds null and disposes nothing.
			using (var suppressor = refDate == null || refDate == DateTime.MinValue
				? Suppressor.UnReadSuppressor.SuppressFor(_outlookConnection.Queries)
				: null)
			{
				foreach (var query in queries)
				{
					// Item1 holds the query's tasks and Item2 a date that raises syncDate when it
					// is later.
					var item = await s.GetQueryTasksModifiedFromSkipTop(new Tuple<DateTime?, Model.Query>(DateTime.MinValue.ToUniversalTime(), query));
					if (item.Item2 > syncDate)
						syncDate = item.Item2;
					var queryTasks = item.Item1;
					foreach (var qi in queryTasks)
					{
						// Each task is stamped with its owning query before it is cached or
						// written.
						qi.QueryId = query.Id.ToId();
						qi.QueryName = query.Name;
						await UpdateInCache(qi, con);
						// The cache is updated for every task, but the Outlook item is written
						// only when quick sync is enabled.
						if(AddinSettings.IsQuickSyncEnabled)
							await _outlookConnection.Queries.Update(qi);
						// Checked after every task, so a cancel keeps the items already written
						// but skips saving the sync date.
						ts.ThrowIfCancellationRequested();
					}

					// remove tasks that are no longer in the query from the outlook folder
					var folder = new QueryTaskFolder(_outlookConnection.Store.RootFolder.Queries, query.Name);
					var ois = _outlookConnection.Application.GetFolderItems<Microsoft.Office.Interop.Outlook.TaskItem>(folder)
							.Select(x => new TaskAdapter(x, false))
							.ToList();

					// An item is deleted when no fetched task's converted id matches its Id, so an
					// empty result clears the whole folder.
					foreach (var id in ois.Where(tid => !queryTasks.Any(ti => ti.Id.ToId() == tid.Id)))
					{
						try
						{
							// The id is captured before deletion so the log line can still report
							// it.
							var qtId = id.Id;
							id.SafeDelete(_outlookConnection.Store);
							_logger.Trace($"Deleted item #{qtId} in query folder '{query.Name}'");
						}
						catch (Exception e)
						{
							// A failed delete is logged and skipped, so the remaining items and
							// queries still get processed.
							_logger.Error(e, $"An exception has occurred while deleting query item. ID:{id}.");
						}

						ts.ThrowIfCancellationRequested();
					}

					_logger.Info($"Query Sync completed for QUERY '{query.Name}'.");
				}
			}

			// Releases the COM objects after all folder enumeration, before the settings are
			// saved.
			OutlookExtensions.ReleaseCOMObjects();


			// update last sync
			if (syncDate != null)
			{
				// A fresh settings copy is loaded, updated and saved so that the new timestamp
				// persists.
				var settings = SettingsProvider.LoadSettings<AddinSettings>("Sync");
				settings.LastSuccessfullQueryTaskSync = syncDate.Value;
				SettingsProvider.SaveSettings(settings, "Sync");
				_logger.Info($"Query Sync completed for QUERY modified before '{syncDate}'.");
			}
			ts.ThrowIfCancellationRequested();

			// Runs only after the timestamp is saved and the final cancellation check passes.
			_outlookConnection.Store.RootFolder.Queries.Unmovable();
		}
	}
}
