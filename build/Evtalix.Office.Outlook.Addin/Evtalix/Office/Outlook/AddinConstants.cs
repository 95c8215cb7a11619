/*
 * Holds the fixed strings that name the add-in's Outlook form region, custom message classes and
 * user properties. The product info classes expose them through their overrides.
 */
namespace Evtalix.Office.Outlook
{
    public class AddinConstants
    {
        /// <summary>
        /// The name of the task form region for Outlook.
        /// </summary>
        public const string TaskFromRegionName = "Evtalix.EasyProjects.Addin.TaskFormRegion";
        /// <summary>
        /// Each message class extends a standard Outlook base class (IPM.Task, IPM.Contact,
        /// IPM.Post, IPM.Appointment), so Outlook still handles these items as that type while the
        /// add-in can tell its own items apart.
        /// </summary>
        public const string TaskMessageClass = "IPM.Task.EasyProjects";
        public const string CustomerMessageClass = "IPM.Contact.EasyProjects.Customer";
        public const string UserMessageClass = "IPM.Contact.EasyProjects.User";
        public const string PostMessageClass = "IPM.POST.EasyProjects";
        public const string CalendarEventMessageClass = "IPM.Appointment.EasyProjects.Calendar";
        public const string TaskCalendarEventMessageClass = "IPM.Appointment.EasyProjects.Task";

        /// <summary>
        /// Names of the user properties stored on task items; renaming one means existing items
        /// keep their values under the old name.
        /// </summary>
        public const string PropertyID = "Task Id";
        public const string PropertyTaskPriority = "Task Priority";
        public const string PropertyTaskStatus = "Task Status";
        public const string PropertyTaskStatusId = "Task Status Id";
        public const string PropertyTaskType = "Task Type";
        public const string PropertyTaskTypeId = "Task Type Id";
        public const string PropertyNullableDueDate = "EP Due Date";


        public const string CustomPane_LinkedTask_Name = "Easy Projects";
    }
}
