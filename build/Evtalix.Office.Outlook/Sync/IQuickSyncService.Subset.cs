/*
 * Contract for a sync step: cancellable asynchronous Sync plus enablement, frequency, order and
 * name.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Evtalix.Office.Outlook.Sync
{
	public interface IQuickSyncService
	{
		Task Sync(CancellationToken ts);
		bool IsEnabled { get; }
		SyncFrequency Frequency { get; }
		int Order { get; }
		string Name { get; }
	}
}
