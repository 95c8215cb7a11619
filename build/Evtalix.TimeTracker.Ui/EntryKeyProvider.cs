/*
 * Declares the contract that turns a UI item into an EntryKey, plus enums naming entry kinds and
 * time-log states.
 */
namespace Evtalix.TimeTracker.Ui
{
	using Model;

	public interface IEntryKeyProvider
	{
		EntryKey GetKeyFromItem(object item);
	}
}

namespace Evtalix.TimeTracker.Ui.Model
{
	public enum EntryType
	{
		MailItem,
		TaskItem,
		Activity,
		Appointment,
	}

	public enum TimeEntryLogStatus
	{
		Activated,
		Deactivated,
		NotFound,
		Submitted,
		Unknown
	}
}
