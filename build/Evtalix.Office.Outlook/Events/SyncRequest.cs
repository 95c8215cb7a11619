/*
 * Message asking for a sync, optionally carrying a SyncProgress to report through.
 */
using Evtalix.EasyProjects.Ui.Events;

namespace Evtalix.Office.Outlook.Events
{
	public class SyncRequest
	{
		public SyncProgress Progress { get; set; }

		public SyncRequest() { }

		public SyncRequest( SyncProgress progress )
		{
			Progress = progress;
		}
	}
}
