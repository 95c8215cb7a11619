/*
 * Declares a service contract that opens an entry identified by its EntryKey.
 */
using Evtalix.TimeTracker.Ui.Model;

namespace Evtalix.TimeTracker.Ui
{
	public interface IEntryService
	{
		void OpenEntry(EntryKey key);
	}
}
