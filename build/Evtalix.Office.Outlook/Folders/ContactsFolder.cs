/*
 * Wraps the contacts folder of contact items. On creation it names the folder's address book
 * according to the product, hides the folder from the Outlook address book, and adds the contact
 * adapter's integer property if it is missing.
 */
namespace Evtalix.Office.Outlook.Folders
{
    using System.Linq;
    using Microsoft.Office.Interop.Outlook;
    using Evtalix.Office.Outlook.Adapters;
    using Evtalix.Framework.Licensing;

    public class ContactsFolder : AutoCreatedFolderWrapper
    {
        public ContactsFolder(RootFolder root) 
            : base(root, FolderNames.ContactsFolderName, OlDefaultFolders.olFolderContacts)
        {
        }

        protected override void OnFolderCreated()
        {
            DoFolder(folder =>
            {
                // Redmine is tested first, so it wins if both product flags are set; any other
                // product gets the plain name.
                if (ProductInfo.Current.IsRedmine)
                    folder.AddressBookName = @"Contacts from Redmine";
                else if (ProductInfo.Current.IsEp)
                    folder.AddressBookName = @"Contacts from Easy Projects .NET";
                else
                    folder.AddressBookName = @"Contacts";

                folder.ShowAsOutlookAB = false;
            }, false);

            // This is skipped when the property already exists, so a repeated creation adds no
            // duplicate.
            if (UserDefinedProperties.All(x => x != ContactAdapter.PropertyID))
                OlApplicationWrapper.Instance.AddFolderProperty(this, ContactAdapter.PropertyID, OlUserPropertyType.olInteger);

            base.OnFolderCreated();
        }

        public override OlItemType DefaultItemType => OlItemType.olContactItem;
    }
}
