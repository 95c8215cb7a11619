/*
 * Read-only view of a store, exposing its root folders, id and two boolean flags; nothing here is
 * settable.
 */
using Evtalix.Office.Outlook.Folders;

namespace Evtalix.Office.Outlook.Adapters
{
	using FolderWrapper = Evtalix.Office.Outlook.Folders.FolderWrapper;

	public interface IStoreWrapper
	{
		RootFolder RootFolder { get; }
		FolderWrapper StoreRootFolder { get; }
		string StoreId { get; }
		bool IsOwnStore { get; }
		bool IsConversationEnabled { get; }
	}
}
