using Evtalix.Framework;

using Evtalix.TimeTracker.Ui.Model;

namespace Evtalix.TimeTracker.Ui.Repository
{
    /// <summary>
    /// Sqlite repository for Invoice objects
    /// </summary>
    public class InvoiceRepository : SqliteRepositoryBase<Invoice>
    {
        /// <summary>
        /// Create repository using default db file path
        /// </summary>
        public InvoiceRepository()
            : base()
        {
        }

        /// <summary>
        /// Create repository using a custom db file path
        /// </summary>
        /// <param name="dbfile"></param>
        public InvoiceRepository(string dbfile)
            : base(dbfile)
        {
        }
    }
}
