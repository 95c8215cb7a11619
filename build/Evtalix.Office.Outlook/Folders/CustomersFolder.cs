/*
 * Wraps a second contacts-type folder for customer records. On creation it is hidden from the
 * Outlook address book and given the customer adapter's integer property.
 */
namespace Evtalix.Office.Outlook.Folders
{
    using System.Linq;
    using Microsoft.Office.Interop.Outlook;
    using Evtalix.Office.Outlook.Adapters;
    using Evtalix.Office.Outlook.Properties;

    public class CustomersFolder : AutoCreatedFolderWrapper
    {
        public CustomersFolder(RootFolder root)
            : base(root, FolderNames.CustomersFolderName, OlDefaultFolders.olFolderContacts)
        {
        }

        /// <summary>
        /// The static constructor runs before the first instance constructor, so
        /// FolderNames.CustomersFolderName already holds the resource string when the base call
        /// reads it.
        /// </summary>
        static CustomersFolder()
        {
            FolderNames.CustomersFolderName = OlResx.AddinConstants_Folders_Customers;
        }

        protected override void OnFolderCreated()
        {
            DoFolder(folder => folder.ShowAsOutlookAB = false, false);

            if (UserDefinedProperties.All(x => x != CustomerAdapter.PropertyID))
                OlApplicationWrapper.Instance.AddFolderProperty(this, CustomerAdapter.PropertyID, OlUserPropertyType.olInteger);

            base.OnFolderCreated();
        }

        public override OlItemType DefaultItemType => OlItemType.olContactItem;        
    }
}
