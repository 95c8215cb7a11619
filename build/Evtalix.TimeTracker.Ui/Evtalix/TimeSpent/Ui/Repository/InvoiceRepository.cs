/*
 * Sqlite repository for Invoice with no queries of its own; dbfile goes straight to the base.
 */
using Evtalix.TimeSpent.Ui.Model;


namespace Evtalix.TimeSpent.Ui.Repository
{
    public class InvoiceRepository:SqliteRepositoryBase<Invoice>
    {
        public InvoiceRepository() { }

        public InvoiceRepository(string dbfile) : base(dbfile) { }
    }
}
