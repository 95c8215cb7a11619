/*
 * Customers progress message whose subject reads, for example, "Imported 2 of 5 customers." It is
 * rebuilt from the counts on each read.
 */
namespace Evtalix.Services.Messages
{
    public class CustomersSyncProgress : SyncProgress
    {
        public override string Subject
        {
            get { return string.Format("Imported {0} of {1} customers.", Processed, Total); }
        }

        public override string ToString()
        {
            return Subject;
        }
    }
}
