/*
 * Builds Subject on each read from the Processed and Total counts through a localized format
 * string.
 */
using Evtalix.Resrces;

namespace Evtalix.EasyProjects.Ui.Events
{
    public class TaskSyncProgressInfo : ProgressInfo
    {
        public override string Subject { get => string.Format(EpUiResx.SyncProcess_ProcessedOfItems, Processed, Total); }
    }
}
