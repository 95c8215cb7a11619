using Evtalix.Framework;
using Evtalix.TimeTracker.Ui.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evtalix.TimeTracker.Ui.Repository
{
    /// <summary>
    /// Sqlite repository for TimeEntryLog objects
    /// </summary>
    public class TimeEntryLogRepository : SqliteRepositoryBase<TimeEntryLogModel>
    {
        /// <summary>
        /// Create repository using default db file path
        /// </summary>
        public TimeEntryLogRepository()
            : base()
        {
        }

        /// <summary>
        /// Create repository using a custom db file path
        /// </summary>
        /// <param name="dbfile"></param>
        public TimeEntryLogRepository(string dbfile)
            : base(dbfile)
        {
        }

        /// <summary>
        /// Returns al timeEntryLogs for a TimeTrackerEntryId
        /// </summary>
        /// <returns></returns>
        public async Task<List<TimeEntryLogModel>> FindByTimeTrackerEntryId(int TimeTrackerEntryId)
        {
            // Returns every log row for the entry, in whatever order the table yields; an id with
            // no logs gives an empty list, not null.
            return await ExecuteQuery(c => c.Table<TimeEntryLogModel>().Where(x => x.TimeTrackerEntryId == TimeTrackerEntryId).ToListAsync());
        }
    }
}
