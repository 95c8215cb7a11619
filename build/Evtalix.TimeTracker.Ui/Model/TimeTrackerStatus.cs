/*
 * Active or Hold; Active is the zero value, so an unassigned status field reads as Active.
 */
namespace Evtalix.TimeTracker.Ui.Model
{
	public enum TimeTrackerStatus
	{
		Active,
		Hold
	}
}
