/*
 * Records the end states of a sync run on the inherited ProgressInfo fields, stamping localized
 * messages with the local short time.
 */
using Evtalix.Resrces;
using System;

namespace Evtalix.EasyProjects.Ui.Events
{
    public class SyncServiceProgressInfo : ProgressInfo
    {
        public void OnCompleted()
        {
            Subject = $"{EpUiResx.SyncProcess_Completed} {DateTime.Now.ToShortTimeString()}.";
            Completed = true;
        }

        /// <summary>
        /// Cancellation counts as completed and clears IsFailed, so an earlier failure flag does
        /// not remain set.
        /// </summary>
        public void OnCancelled()
        {
            Subject = $"{EpUiResx.SyncProcess_Restarted} {DateTime.Now.ToShortTimeString()}.";
            Completed = true;
            IsFailed = false;
        }

        /// <summary>
        /// Only ErrorMessage and IsFailed change here, and Subject and Completed keep their earlier
        /// values.
        /// </summary>
        public void OnErrorOccurred(Exception exception)
        {
            ErrorMessage = string.Format(EpUiResx.SyncProcess_OnErrorOccurred, exception?.Message, DateTime.Now.ToShortTimeString());
            IsFailed = true;
        }
    }
}
