/*
 * Defines the calendar folder that holds appointment items. When the folder is created, it
 * registers the calendar event adapter's integer property on it before the base creation handling
 * runs.
 */
namespace Evtalix.Office.Outlook.Folders
{
    using System.Linq;
    using Microsoft.Office.Interop.Outlook;
    using Evtalix.Office.Outlook.Adapters;

    public class CalendarFolder : AutoCreatedFolderWrapper
    {
        public CalendarFolder(RootFolder root)
            : base(root, FolderNames.CalendarFolderName, OlDefaultFolders.olFolderCalendar)
        {
        }

        protected override void OnFolderCreated()
        {
            // Checking the existing user-defined properties first means a repeated creation pass
            // does not add the property twice.
            if (UserDefinedProperties.All(x => x != CalendarEventAdapter.PropertyID))
                OlApplicationWrapper.Instance.AddFolderProperty(this, CalendarEventAdapter.PropertyID,
                    OlUserPropertyType.olInteger);

            base.OnFolderCreated();
        }

        public override OlItemType DefaultItemType => OlItemType.olAppointmentItem;
    }
}
