using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook
{
    /// <summary>
    /// Describes a folder without exposing the MAPIFolder COM object. IMAPIFolder carries that
    /// separately.
    /// </summary>
    public interface IFolder
    {
        /// <summary>
        /// The folders display name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The stores EntryID
        /// <para>identifies to which store a folder belongs</para>
        /// </summary>
        string StoreID { get; }

        /// <summary>
        /// The folders EntryID
        /// </summary>
        string EntryID { get; }

        string DefaultMessageClass { get; }

        string FolderPath { get; }

        string FullFolderPath { get; }

        string WebViewURL { get; }

        /// <summary>
        /// Default item type of the folder
        /// </summary>
        OlItemType DefaultItemType { get; }

        /// <summary>
        /// Number of folders under this folder
        /// </summary>
        int CountOfFolders { get; }

        /// <summary>
        /// Number of items inside this folder
        /// </summary>
        int CountOfItems { get; }

        /// <summary>
        /// This is the only member with a setter. Every other value is read-only to callers.
        /// </summary>
        IEnumerable<string> UserDefinedProperties { get; set; }
    }
}
