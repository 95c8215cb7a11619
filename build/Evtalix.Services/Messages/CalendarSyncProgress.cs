/*
 * Calendar progress message whose subject reads, for example, "Processed 3 of 10 events." It is
 * rebuilt from the base counts on each read.
 */
namespace Evtalix.Services.Messages
{
    public class CalendarSyncProgress : SyncProgress
    {
        public override string Subject
        {
            get { return string.Format("Processed {0} of {1} events.", Processed, Total); }
        }

        public override string ToString()
        {
            return Subject;
        }
    }
}
