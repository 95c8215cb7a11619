/*
 * Supplies the add-in's product naming by overriding ProductInfo members. The Outlook message
 * classes, the user-property names and the custom pane name come from AddinConstants, while the
 * version, billed, milestone, task key and assignee property names are defined here. Subclasses
 * choose whether the base fills itself from attributes, then set their own product details in
 * their constructors.
 */
using System;
using Evtalix.Framework.Core;
using Evtalix.Framework.Licensing;
using Evtalix.Office.Outlook.Properties;

namespace Evtalix.Office.Outlook.Addin
{
    /// <summary>
    /// Abstract, so a concrete subclass must supply the license path, product and display names;
    /// this class only fixes the shared message classes and property names.
    /// </summary>
    public abstract class AddinContstantsProductInfoBase : ProductInfo
    {
        protected AddinContstantsProductInfoBase(bool fillFromAttributes)
            : base(fillFromAttributes)
        {
            // Assigned after base(fillFromAttributes) has run, so this value replaces anything the
            // base constructor put into ServiceName.
            ServiceName = "Easy Projects";
        }

        public override string TaskMessageClass
        {
            get { return AddinConstants.TaskMessageClass; }
        }

        public override string TaskCalendarEventMessageClass
        {
            get { return AddinConstants.TaskCalendarEventMessageClass; }
        }

        public override string CustomerMessageClass
        {
            get { return AddinConstants.CustomerMessageClass; }
        }

        public override string UserMessageClass
        {
            get { return AddinConstants.UserMessageClass; }
        }

        public override string PostMessageClass
        {
            get { return AddinConstants.PostMessageClass; }
        }

        public override string CalendarEventMessageClass
        {
            get { return AddinConstants.CalendarEventMessageClass; }
        }


        public override string PropertyIDName
        {
            get { return AddinConstants.PropertyID; }
        }

        public override string PropertyTaskPriorityName
        {
            get { return AddinConstants.PropertyTaskPriority; }
        }

        public override string PropertyTaskStatusName
        {
            get { return AddinConstants.PropertyTaskStatus; }
        }

        public override string PropertyTaskStatusIdName
        {
            get { return AddinConstants.PropertyTaskStatusId; }
        }

        public override string PropertyTaskTypeName
        {
            get { return AddinConstants.PropertyTaskType; }
        }

        public override string PropertyTaskTypeIdName
        {
            get { return AddinConstants.PropertyTaskTypeId; }
        }

        public override string PropertyNullableDueDateName
        {
            get { return AddinConstants.PropertyNullableDueDate; }
        }

        public override string CustomPane_LinkedTask_Name
        {
            get { return AddinConstants.CustomPane_LinkedTask_Name; }
        }

        /// <summary>
        /// These property names are literals here rather than entries in AddinConstants, so
        /// changing them means editing this class.
        /// </summary>
        public override string PropertyTaskVersion
        {
            get { return "Version #"; }
        }

        public override string PropertyTaskBilled
        {
            get { return "Billed #"; }
        }

        public override string PropertyMilestone
        {
            get { return "Milestone"; }
        }

        public override string PropertyTaskKey
        {
            get { return "Task Key"; }
        }

        /// <summary>
        /// The assignee name is read from the OlResx resource on every call and gets " #" appended,
        /// so unlike the other names it follows whichever resource set is in use.
        /// </summary>
        public override string PropertyTaskAssignee
        {
            get { return OlResx.AddinConstants_Assignee + " #"; }
        }
    }
}
