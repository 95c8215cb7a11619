/*
 * Two sync frequencies: Everytime is 0, Sometime is 1.
 */
namespace Evtalix.Office.Outlook.Sync
{
	public enum SyncFrequency
	{
		Everytime,
		Sometime
	}
}
