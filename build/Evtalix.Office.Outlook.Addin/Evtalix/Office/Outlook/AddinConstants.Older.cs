/*
 * Holds the names the add-in uses for its custom Outlook item message classes and custom item
 * properties. The message classes are const strings, so their values are compiled into any code
 * that references them. The property names are static properties that read OlResx on each access,
 * so they come out in the resource language current at the call.
 */
using Evtalix.Office.Outlook.Properties;

namespace Evtalix.Office.Outlook
{
    public class AddinConstants
    {
        public const string TaskFromRegionName = "Evtalix.Redmine.Addin.TaskFormRegion";

        public const string TaskMessageClass = "IPM.Task.Redmine";

        public const string CustomerMessageClass = "IPM.Contact.Redmine.Customer";

        public const string UserMessageClass = "IPM.Contact.Redmine.User";

        public const string PostMessageClass = "IPM.POST.Redmine";

        public const string CalendarEventMessageClass = "IPM.Appointment.Redmine.Calendar";

        public const string TaskCalendarEventMessageClass = "IPM.Appointment.Redmine.Task";



        public static string PropertyID => OlResx.AddinConstants_IssueId;

        public static string PropertyTaskPriority => OlResx.AddinConstants_IssuePriority;

        public static string PropertyTaskStatus => OlResx.AddinConstants_IssueStatus;

        public static string PropertyTaskStatusId => OlResx.AddinConstants_IssueStatusId;

        public static string PropertyTaskType => OlResx.AddinConstants_IssueTracker;

        public static string PropertyTaskTypeId => OlResx.AddinConstants_IssueTrackerId;

        public static string PropertyNullableDueDate => OlResx.AddinConstants_RedmineDueDate;

        public static string CustomPane_LinkedTask_Name => OlResx.AddinConstants_Redmine;
    }
}
