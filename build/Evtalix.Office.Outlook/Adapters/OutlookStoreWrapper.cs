/*
 * Builds a read-only view of one Outlook store: its ID, its top folder, its conversation flag, and
 * the folder the add-in treats as its root. The store counts as the add-in's own when its top
 * folder is named like displayName.
 */
using Evtalix.Framework;
using Evtalix.Office.Outlook.Extensions.ComCleanup;
using Evtalix.Office.Outlook.Folders;
using Microsoft.Office.Interop.Outlook;
using NLog;

namespace Evtalix.Office.Outlook.Adapters
{
    using FolderWrapper = Evtalix.Office.Outlook.Folders.FolderWrapper;

    public class OutlookStoreWrapper : IStoreWrapper
    {
        public RootFolder RootFolder { get; set; }
        public FolderWrapper StoreRootFolder { get; }
        public string StoreId { get; }
        public bool IsOwnStore { get; }
        public bool IsConversationEnabled { get; }

        public OutlookStoreWrapper(Store store, string displayName, string homepage)
        {
            StoreId = store.StoreID;
            var olFolder = store.GetRootFolder();
            StoreRootFolder = new FolderWrapper(null, olFolder);
            // The comparison is ordinal and case-sensitive, so a store whose top folder differs
            // only in letter case is not treated as the add-in's own.
            IsOwnStore = StoreRootFolder.Name == displayName;
            IsConversationEnabled = store.IsConversationEnabled;
            // In a shared store, the root becomes an AutoCreatedFolderWrapper named displayName
            // under the store's top folder. It is given the homepage only when one is supplied.
            var rootFolder = IsOwnStore ? StoreRootFolder : null;
            if (rootFolder == null)
            {
                rootFolder = !homepage.IsNullOrEmpty()
                    ? new AutoCreatedFolderWrapper(StoreRootFolder, displayName, homepage)
                    : new AutoCreatedFolderWrapper(StoreRootFolder, displayName);
            }

            RootFolder = new RootFolder(rootFolder);
        }
    }
}
