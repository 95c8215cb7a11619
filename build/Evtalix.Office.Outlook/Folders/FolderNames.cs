/*
 * Supplies folder display names from the add-in's resource strings. Each property reads the
 * resource on every access, while the customers name is a settable field.
 */
namespace Evtalix.Office.Outlook.Folders
{
    using Framework.Licensing;
    using Properties;

    /// <summary>
    /// Folder names
    /// </summary>
    public static class FolderNames
    {
        public static string MyWorkFolderName
        {
            get
            {
                // Redmine products show the work folder as issues; every other product shows it as
                // assignments.
                if (ProductInfo.Current.IsRedmine)
                    return OlResx.AddinConstants_Folders_MyIssues;

                return OlResx.AddinConstants_Folders_MyAssignments;
            }
        }

        public static string QueriesFolderName => OlResx.AddinConstants_Folders_Queries;

        /// <summary>
        /// Unlike the other names, this is a writable field and stays null until assigned;
        /// CustomersFolder's static constructor sets it.
        /// </summary>
        public static string CustomersFolderName;

        public static string ProjectFolderName => OlResx.AddinConstants_Folders_Projects;

        public static string MyWatchedFolderName => OlResx.AddinConstants_Folders_MyWatched;

        public static string CalendarFolderName => OlResx.AddinConstants_Folders_Calendar;

        public static string InboxFolderName => OlResx.AddinConstants_Folders_Inbox;

        public static string ContactsFolderName => OlResx.AddinConstants_Folders_Contacts;
    }
}
