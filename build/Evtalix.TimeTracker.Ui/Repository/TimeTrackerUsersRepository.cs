using Evtalix.Framework;
using Evtalix.TimeTracker.Ui.Model;

namespace Evtalix.TimeTracker.Ui.Repository
{
    /// <summary>
    /// Sqlite repository for TimeTrackerUser objects
    /// </summary>
    public class TimeTrackerUsersRepository : SqliteRepositoryBase<TimeTrackerUserModel>
    {
        /// <summary>
        /// Create repository using default db file path
        /// </summary>
        public TimeTrackerUsersRepository()
            : base()
        {
        }

        /// <summary>
        /// Create repository using a custom db file path
        /// </summary>
        /// <param name="dbfile"></param>
        public TimeTrackerUsersRepository(string dbfile)
            : base(dbfile)
        {
        }
    }
}
