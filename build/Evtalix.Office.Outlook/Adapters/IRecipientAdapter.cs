/*
 * Recipient contract whose Resolve reports its outcome as a bool.
 */
namespace Evtalix.Office.Outlook.Adapters;

public interface IRecipientAdapter
{
	string DisplayName { get; }
	string Email { get; }

	bool Resolve();
}
