/*
 * Task progress message whose subject reads, for example, "Processed 1 of 4 tasks." It is rebuilt
 * from the counts.
 */
namespace Evtalix.Services.Messages
{
    public class TaskSyncProgress : SyncProgress
    {
        public override string Subject
        {
            get { return string.Format("Processed {0} of {1} tasks.", Processed, Total); }
        }

        public override string ToString()
        {
            return Subject;
        }
    }
}
