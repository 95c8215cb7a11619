using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using NLog;

using Evtalix.Framework;
using Evtalix.TimeTracker.Ui.Model;

namespace Evtalix.TimeTracker.Ui.Repository
{
    /// <summary>
    /// Sqlite repository for TimeEntry objects
    /// </summary>
    public class TimeEntryStorage : SqliteRepositoryBase<TimeTrackerEntryModel>
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public TimeEntryStorage()
            : base()
        {
        }

        public TimeEntryStorage(string dbfile)
            : base(dbfile)
        {
        }          

        /// <summary>
        /// Returns entries by entryID (a string). Note this is a Microsoft Outlook generated entryId, not a generic ID.
        /// </summary>
        /// <returns></returns>
        public async Task<IList<TimeTrackerEntryModel>> FindByEntryID(string entryID)
        {
            // ConfigureAwait(false) lets the continuation run off the calling thread, so callers
            // must marshal results back to the UI thread before binding them.
            var timeTrackerEntryModels = await ExecuteQuery(c => c.Table<TimeTrackerEntryModel>().Where(x => x.EntryID == entryID).ToListAsync()).ConfigureAwait(false);
            // Only the count is logged at trace level, so an empty result is still visible in logs
            // as zero entries.
            _logger.Trace("{0} entries loaded for EntryID={1}.", timeTrackerEntryModels.Count, entryID);
            return timeTrackerEntryModels;
        }

        /// <summary>
        /// Returns time entries by invoice id
        /// </summary>
        /// <returns></returns>
        public async Task<List<TimeTrackerEntryModel>> FindByInvoiceId(int invoiceId)
        {
            // Unlike the other lookups this await keeps the caller's context, so the continuation
            // returns to the UI thread when called from it.
            var entries = await ExecuteQuery(c => c.Table<TimeTrackerEntryModel>().Where(x => x.InvoiceId == invoiceId).ToListAsync());
            _logger.Trace("{0} entries loaded for invoiceId={1}.", entries.Count, invoiceId);
            return entries;
        }

        /// <summary>
        /// Returns time entries by TimeTrackerEntryId which is private key to SQLite table
        /// </summary>
        /// <param name="TimeTrackerEntryId"></param>
        /// <returns></returns>
        public async Task<TimeTrackerEntryModel> GetById(int TimeTrackerEntryId)
        {
            // FirstOrDefaultAsync returns null when no row has this id; callers must handle a
            // missing entry.
            var timeEntry = await ExecuteQuery(c => c.Table<TimeTrackerEntryModel>().Where(x => x.TimeTrackerEntryId == TimeTrackerEntryId).FirstOrDefaultAsync()).ConfigureAwait(false);
            // The trace line is written whether or not a row was found, so it does not prove the
            // entry exists.
            _logger.Trace("Loaded TimeTrackerEntry Id={0}.", TimeTrackerEntryId);

            return timeEntry;
        }
    }

}
