/*
 * Task-event progress message whose subject reads, for example, "Processed 7 of 9 task events." It
 * is computed from the counts on each read.
 */
namespace Evtalix.Services.Messages
{
    public class InboxSyncProgress : SyncProgress
    {
        public override string Subject
        {
            get { return string.Format("Processed {0} of {1} task events.", Processed, Total); }
        }

        public override string ToString()
        {
            return Subject;
        }
    }
}
