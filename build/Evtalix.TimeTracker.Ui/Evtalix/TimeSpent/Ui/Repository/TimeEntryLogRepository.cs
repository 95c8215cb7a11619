/*
 * Sqlite repository for TimeEntryLogModel rows that adds one lookup: every log whose
 * TimeSpentEntryId equals the given id, run through the base class's ExecuteQuery.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Evtalix.TimeSpent.Ui.Model;

namespace Evtalix.TimeSpent.Ui.Repository
{
    public class TimeEntryLogRepository : SqliteRepositoryBase<TimeEntryLogModel>
    {

        public TimeEntryLogRepository() { }

        public TimeEntryLogRepository(string dbfile) : base(dbfile) { }

        public async Task<List<TimeEntryLogModel>> FindByTimeSpentEntryId(int timeSpentEntryId)
        {


            // The lambda builds a filtered table query and hands back its ToListAsync task; an id
            // with no logs gives an empty list.
            return await this.ExecuteQuery(con =>
            {
                var query = con.Table<TimeEntryLogModel>();
                return query
                    .Where(x => x.TimeSpentEntryId == timeSpentEntryId)
                    .ToListAsync();
            });


           
        }

       
    }
}
