/*
 * Wraps an Outlook MAPIFolder for COM cleanup. The constructor reads the store ID, name, entry ID
 * and path once, and wraps the parent folder as well. All and Restrict lazily enumerate the
 * folder's items of type T, and Dispose releases both wrappers.
 */
using System.Collections.Generic;
using System.Linq;
using Evtalix.Office.Outlook.Extensions.ComCleanup;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook
{
    public class MAPIFolderWrapper : System.IDisposable
    {
        private readonly ComObjectWrapper<MAPIFolder> _folder;
        private readonly ComObjectWrapper<MAPIFolder> _parent;

        public MAPIFolderWrapper(MAPIFolder folder) : this(folder.WithComCleanup())
        {

        }
        public MAPIFolderWrapper(ComObjectWrapper<MAPIFolder> folder)
        {
            _folder = folder;
            StoreID = _folder.Resource.StoreID;
            Name = _folder.Resource.Name;
            EntryID = _folder.Resource.EntryID;
            Path = _folder.Resource.FolderPath;
            // Stays null when the folder's Parent is not a MAPIFolder.
            _parent = (_folder.Resource.Parent as MAPIFolder)?.WithComCleanup();
        }

        public string Name { get; }
        public string StoreID { get; }
        public string EntryID { get; }
        public MAPIFolder Parent
        {
            get { return _parent?.Resource; }
        }
        public MAPIFolder Folder
        {
            get { return _folder?.Resource; }
        }
        public string Path { get; }

        /// <summary>
        /// Items are read only when the sequence is enumerated, so it must be consumed before
        /// Dispose. Items that are not of type T are skipped.
        /// </summary>
        public IEnumerable<T> All<T>()
        {
            foreach (T item in _folder.Resource.Items.OfType<T>())
                yield return item;
        }

        public IEnumerable<T> Restrict<T>(string filter)
        {
            foreach (T item in _folder.Resource.Items.Restrict(filter).OfType<T>())
                yield return item;
        }

        public void Dispose()
        {
            _folder.Dispose();
            _parent?.Dispose();
        }
    }
}
