/*
 * Message asking for a full resync, optionally carrying a SyncProgress to report through.
 */
using Evtalix.EasyProjects.Ui.Events;

namespace Evtalix.Office.Outlook.Events
{
	public class FullReSyncRequest
	{
		public SyncProgress Progress { get; set; }

		public FullReSyncRequest() { }

		public FullReSyncRequest( SyncProgress progress )
		{
			Progress = progress;
		}
	}
}
