/*
 * Supplies the add-in's product description by overriding ProductInfo members. Message classes and
 * most property names are forwarded to AddinConstants, a few property names are fixed literals,
 * and the assignee name is built from a resource string. The constructor passes fillFromAttributes
 * straight to the base class and then sets ServiceName.
 */
using Evtalix.Framework.Licensing;
using Evtalix.Office.Outlook.Addin;

namespace Evtalix.Office.Outlook.Addin
{
    public abstract class AddinContstantsProductInfoBase : ProductInfo
    {
        protected AddinContstantsProductInfoBase(bool fillFromAttributes)
            : base(fillFromAttributes)
        {
            // Assigned after the base constructor has run, so this value replaces whatever the
            // base may have filled in from attributes.
            ServiceName = "Birdview";
        }

        public override string TaskMessageClass => AddinConstants.TaskMessageClass;

        public override string TaskCalendarEventMessageClass => AddinConstants.TaskCalendarEventMessageClass;

        public override string CustomerMessageClass => AddinConstants.CustomerMessageClass;

        public override string UserMessageClass => AddinConstants.UserMessageClass;

        public override string PostMessageClass => AddinConstants.PostMessageClass;

        public override string CalendarEventMessageClass => AddinConstants.CalendarEventMessageClass;

        public override string PropertyIDName => AddinConstants.PropertyID;

        public override string PropertyTaskPriorityName => AddinConstants.PropertyTaskPriority;

        public override string PropertyTaskStatusName => AddinConstants.PropertyTaskStatus;

        public override string PropertyTaskStatusIdName => AddinConstants.PropertyTaskStatusId;

        public override string PropertyTaskTypeName => AddinConstants.PropertyTaskType;

        public override string PropertyTaskTypeIdName => AddinConstants.PropertyTaskTypeId;

        public override string PropertyNullableDueDateName => AddinConstants.PropertyNullableDueDate;

        public override string CustomPane_LinkedTask_Name => AddinConstants.CustomPane_LinkedTask_Name;

        public override string PropertyTaskVersion => "Version #";

        public override string PropertyTaskBilled => "Billed #";

        /// <summary>
        /// Built on every read, so it follows the resource culture in effect at that moment; the
        /// name is the resource text followed by a space and '#'.
        /// </summary>
        public override string PropertyTaskAssignee => Properties.OlResx.AddinConstants_Assignee + " #";

        public override string PropertyMilestone => "Milestone";

        public override string PropertyTaskKey => "Task Key";
    }
}
