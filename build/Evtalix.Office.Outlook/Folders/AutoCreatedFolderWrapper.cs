/*
 * Wraps an Outlook folder that is looked up by name under the parent wrapper and created there if
 * it is absent. The base constructors reach CreateFolder through Get while this object is still
 * being built. CreateFolder copies the found or new folder's state with Set, and after a creation
 * OnFolderCreated adds a default message class property before the base hook runs. A folder that
 * can be neither found nor created is logged and returned as null, which leaves the wrapper's
 * fields unset.
 */
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;

namespace Evtalix.Office.Outlook.Folders
{
    public class AutoCreatedFolderWrapper : FolderWrapper
    {
        public AutoCreatedFolderWrapper(FolderWrapper root, string folderName, OlDefaultFolders folderType) : base(root, folderName, folderType) {}

        public AutoCreatedFolderWrapper(FolderWrapper root, string folderName) : base(root, folderName) {}

        public AutoCreatedFolderWrapper(FolderWrapper root, string folderName, string webViewUrl) : base(root, folderName, webViewUrl) {}

        protected override IFolder CreateFolder(string folderName, object folderType)
        {
            // An empty name is rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(folderName))
            {
                throw new ArgumentNullException(nameof(folderName));
            }
            // Parent is the wrapper passed in as root; the lookup runs first so an existing folder
            // is reused rather than created a second time.
            IFolder folder = OlApplicationWrapper.Instance.GetFolderByName(this.Parent, folderName);
            if (folder == null)
            {
                // If creation returns null, the name lookup is tried once more, so a folder that
                // exists anyway is still picked up.
                folder = OlApplicationWrapper.Instance.CreateFolderByName(this.Parent, folderName, folderType, WebViewURL) ?? OlApplicationWrapper.Instance.GetFolderByName(this.Parent, folderName);
                if (folder == null)
                {
                    _logger.Error("The folder '" + folderName + "' is not created.");
                    return null;
                }
                // Set has to run before OnFolderCreated, which hands this wrapper to the
                // application calls and logs Name.
                Set(folder);
                OnFolderCreated();
                // The folder's list was read before OnFolderCreated added the views' fields and
                // the message class; the caller's Set takes it from the folder returned.
                folder.UserDefinedProperties = UserDefinedProperties;
            }
            else
            {
                // An existing folder only has its state copied; OnFolderCreated is not run, so the
                // property is not added again.
                Set(folder);
            }
            return folder;
        }
        
        protected override void OnFolderCreated()
        {
            try
            {
                // A failure in either call is only logged as a warning, so base.OnFolderCreated
                // still runs.
                OlApplicationWrapper.Instance.AddFolderProperty(this, DefaultMessageClassProperty, OlUserPropertyType.olText);
                OlApplicationWrapper.Instance.SetFolderProperties(this, new Dictionary<string, object>()
                {
                    {DefaultMessageClassProperty, ProductInfo.Current.TaskMessageClass }
                });
            }
            catch (Exception e)
            {
                _logger.Warn(e, "An exception occurred while adding Message Class property to '" + Name + "' folder");
            }
            base.OnFolderCreated();
        }
    }
}
