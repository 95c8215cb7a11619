/*
 * Contacts progress message whose subject reads, for example, "Imported 4 of 20 contacts." It is
 * rebuilt from the counts on each read.
 */
namespace Evtalix.Services.Messages
{
    public class ContactsSyncProgress : SyncProgress
    {
        public override string Subject
        {
            get { return string.Format("Imported {0} of {1} contacts.", Processed, Total); }
        }

        public override string ToString()
        {
            return Subject;
        }
    }
}
