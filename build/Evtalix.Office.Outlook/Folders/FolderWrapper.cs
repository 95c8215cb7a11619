/*
 * Holds a snapshot of an Outlook folder's identity, paths, counts and property names, copied from
 * an IFolder by Set, and optionally the COM MAPIFolder. The protected name constructors call Get
 * and therefore the virtual CreateFolder during construction, and the base CreateFolder throws, so
 * those constructors need a subclass that overrides it. Equality and hashing depend only on
 * EntryID. Unmovable, Cleanup, SetCustomIcon and DoFolder act on the real folder through
 * OlApplicationWrapper.Instance. Cleanup wraps each delete in FolderProtection.SuppressFor, which
 * CancelFolderMove checks before it cancels a move.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Evtalix.Framework;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Extensions.ComCleanup;
using static Evtalix.Office.Outlook.Suppressor;
using NLog;
using stdole;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook.Folders
{
    public class FolderWrapper : IFolder, IMAPIFolder, IEquatable<FolderWrapper>
    {
        protected static readonly Logger _logger = LogManager.GetLogger(nameof(FolderWrapper));
        /// <summary>
        /// A MAPI property tag URL that AutoCreatedFolderWrapper uses as the property name for the
        /// default message class.
        /// </summary>
        public static string DefaultMessageClassProperty = "http://schemas.microsoft.com/mapi/proptag/0x36E5001E";

        /// <summary>
        /// Stays null unless the folder given to Set exposes IMAPIFolder or the MAPIFolder
        /// constructor is used.
        /// </summary>
        public MAPIFolder MAPIFolder { get; private set; }
        
        public FolderWrapper Parent { get; private set; }

        public FolderWrapper (FolderWrapper parent)
        {
            Parent = parent;
        }

        public FolderWrapper(FolderWrapper parent, IFolder folder) : this(parent)
        {
            Set(folder);
        }

        /// <summary>
        /// The wrapped copy supplies the snapshot, and the COM object passed in then replaces
        /// whatever MAPIFolder Set took.
        /// </summary>
        public FolderWrapper(FolderWrapper parent, MAPIFolder folder) : this(parent, folder.Wrap())
        {
            MAPIFolder = folder;
        }

        /// <summary>
        /// Parent is assigned before Get because CreateFolder overrides look under it; the override
        /// runs before any subclass constructor body.
        /// </summary>
        protected FolderWrapper(FolderWrapper parent, string folderName, OlDefaultFolders folderType)
        {
            Parent = parent;
            IFolder folder = Get(folderName, folderType);
            Set(folder);
        }

        protected FolderWrapper(FolderWrapper parent, string folderName)
        {
            Parent = parent;
            IFolder folder = Get(folderName, null);
            Set(folder);
        }

        protected FolderWrapper(FolderWrapper parent, string folderName, string webViewUrl)
        {
            Parent = parent;
            // This is set before Get so CreateFolder can pass it on when creating the folder; Set
            // later replaces it with the folder's own value.
            WebViewURL = webViewUrl;
            IFolder folder = Get(folderName, null);
            Set(folder);
        }

        protected IFolder Get(string folderName, object folderType)
        {
            return CreateFolder(folderName, folderType);
        }

        protected virtual void OnFolderCreated()
        {
        }

        protected void Set(IFolder folder)
        {
            // A null folder leaves every field as it was.
            if (folder == null)
            {
                _logger.Debug("Set an empty folder for name " + Name);
                return;
            }
            this.EntryID = folder.EntryID;
            this.StoreID = folder.StoreID;
            this.Name = folder.Name;
            this.DefaultMessageClass = folder.DefaultMessageClass;
            DefaultItemType = folder.DefaultItemType;
            this.WebViewURL = folder.WebViewURL;
            this.FolderPath = folder.FolderPath;
            this.FullFolderPath = folder.FullFolderPath;
            this.CountOfFolders = folder.CountOfFolders;
            this.CountOfItems = folder.CountOfItems;
            UserDefinedProperties = folder.UserDefinedProperties;
            // Otherwise any earlier MAPIFolder is kept.
            if (folder is IMAPIFolder imapiFolder)
            {
                MAPIFolder = imapiFolder.MAPIFolder;
            }
        }

        protected virtual IFolder CreateFolder(string folderName, object folderType)
        {
            throw new InvalidOperationException();
        }

        protected virtual Bitmap GetFolderIconBitmap()
        {
            return null;
        }

        /// <summary>
        /// Non-null once Unmovable has subscribed, so a second call returns without adding the
        /// handler again.
        /// </summary>
        private MAPIFolderEvents_12_Event _events;

        public string Name
        {
            get;
            set;
        }

        public string EntryID { get; private set; }

        public string DefaultMessageClass { get; private set; }

        public virtual OlItemType DefaultItemType { get; private set; }

        public string StoreID { get; private set; }

        public string FolderPath { get; private set; }

        public string FullFolderPath { get; private set; }

        public string WebViewURL { get; set; }

        public int CountOfFolders { get; private set; }

        public int CountOfItems { get; private set; }

        public IEnumerable<string> UserDefinedProperties { get; set; }

        void CancelFolderMove(MAPIFolder folderTo, ref bool cancel)
        {
            if (FolderProtection.IsSuppressedFor(EntryID))
            {
                return;
            }
            // A move is blocked unless FolderProtection suppression is active for this EntryID.
            cancel = true;
        }

        /// <summary>
        /// Keeps the user from moving this folder: its moves are cancelled from now on
        /// (CancelFolderMove). Subfolders that may move override it.
        /// </summary>
        public virtual void Unmovable()
        {
            if (_events != null)
            {
                return;
            }
            _events = OlApplicationWrapper.Instance.GetFolderEvents(this);
            _events.BeforeFolderMove += CancelFolderMove;
        }

        /// <summary>
        /// Deletes descendants from TraverseFolder that have no subfolders and no items, skipping
        /// this folder by EntryID. The base TraverseFolder yields only this folder, so only
        /// overrides make it delete anything. Because the order is pre-order, in A containing B
        /// containing empty C, B reports one subfolder and is kept while C is deleted.
        /// </summary>
        public virtual void Cleanup()
        {
            _logger.DoAndHandleAsNonCriticalException(() =>
            {
                var folders = TraverseFolder();
                foreach (IFolder currentFolder in folders)
                {
                    if (EntryID == currentFolder.EntryID)
                    {
                        continue;
                    }
                    if (currentFolder.CountOfFolders == 0 && currentFolder.CountOfItems == 0)
                    {
                        try
                        {
                            using (FolderProtection.SuppressFor(currentFolder.EntryID))
                            {
                                OlApplicationWrapper.Instance.DeleteFolder(currentFolder.EntryID, currentFolder.StoreID);
                            }
                        }
                        catch (COMException)
                        {
                        }
                    }
                }
            }, nameof(Cleanup), false);
        }

        protected virtual void SetCustomIcon()
        {
            try
            {
                // The base returns null, so no icon is set unless a subclass supplies a bitmap;
                // errors are logged, not thrown.
                Bitmap bitmap = GetFolderIconBitmap();
                if (bitmap != null)
                {
                    StdPicture picture = bitmap.ToPicture();
                    OlApplicationWrapper.Instance.SetCustomIcon(this, picture);
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "An error while setting custom icon for folder '{0}'", Name);
            }
        }

        public virtual IEnumerable<IFolder> TraverseFolder()
        {
            // The base walk yields only this folder.
            yield return this;
        }

        public bool Equals(FolderWrapper other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two wrappers whose EntryIDs are both null compare as equal here.
            return Equals(EntryID, other.EntryID);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type must match, so a FolderWrapper and a subclass with the same EntryID
            // are unequal through this overload but equal through Equals(FolderWrapper).
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((FolderWrapper) obj);
        }

        public override int GetHashCode()
        {
            if (!EntryID.IsNotNullOrEmpty())
            {
                // Wrappers without an EntryID all share hash 0, which agrees with Equals treating
                // null EntryIDs as equal.
                return 0;
            }

            return EntryID.GetHashCode();
        }

        public void DoFolder(Action<MAPIFolder> action, bool throws = false)
        {
            // A fresh folder is fetched on each call and released in finally, even when the action
            // throws. Only COMException is logged and, if throws is false, swallowed; other
            // exceptions propagate, and the action should not keep the folder after it returns.
            MAPIFolder folder = OlApplicationWrapper.Instance.GetFolder(this);
            try
            {
                action(folder);
            }
            catch (COMException comException)
            {
                _logger.Error(comException, "An error while do something with folder " + this.Name);
                if (throws)
                {
                    throw;
                }
            }
            finally
            {
                folder?.ReleaseComObject();
            }
        }
    }
}
