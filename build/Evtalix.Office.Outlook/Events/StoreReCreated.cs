/*
 * Empty message class whose type alone signals that the store was created again.
 */
namespace Evtalix.Office.Outlook.Events
{
	public class StoreReCreated
	{
	}
}
