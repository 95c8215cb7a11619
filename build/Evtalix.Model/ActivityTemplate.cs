/*
 * Holds an activity's reusable settings (project, parent, priority, task type, description, start
 * date, assignee and member email lists) as a change-notifying entity built on EntityBase. Every
 * setter compares the incoming value with the stored one and calls NotifyOfPropertyChange with the
 * property's name only when they differ, so reassigning an equal value raises nothing. The second
 * constructor fills a template from an Activity through these properties, so each value it copies
 * that is not null raises that property's notification.
 */
namespace Evtalix.Model
{
    using System;
    using System.Collections.Generic;
    using Evtalix.Model.Base;

    public class ActivityTemplate : EntityBase, IHasParent
    {
        #region  Private Fields

        /// <summary>
        /// Backing fields start as null except memberEmails, so Assignees reads null on a template
        /// made with the parameterless constructor until something assigns it.
        /// </summary>
        private string _projectId;
        private string _projectName;
        private string _parentId;
        private string _priorityId;
        private string _priorityName;
        private string _description;
        private DateTime? _startDate;
        private string _parentName;
        private string _taskTypeId;
        private string _taskTypeName;
        private List<string> _assignees;
        private List<string> memberEmails = new List<string>();

        #endregion

        #region  Public Properties

        public string ProjectId
        {
            get { return _projectId; }
            set
            {
                // Ordinal comparison is case-sensitive with no culture rules: changing "abc" to
                // "ABC" counts as a change and notifies, while null to null does not.
                if (string.Equals(_projectId, value, StringComparison.Ordinal))
                    return;
                _projectId = value;
                NotifyOfPropertyChange("ProjectId");
            }
        }

        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                if (string.Equals(_projectName, value, StringComparison.Ordinal))
                    return;
                _projectName = value;
                NotifyOfPropertyChange("ProjectName");
            }
        }

        public string ParentId
        {
            get { return _parentId; }
            set
            {
                if (string.Equals(_parentId, value, StringComparison.Ordinal))
                    return;
                _parentId = value;
                NotifyOfPropertyChange("ParentId");
            }
        }

        public string PriorityId
        {
            get { return _priorityId; }
            set
            {
                if (string.Equals(_priorityId, value, StringComparison.Ordinal))
                    return;
                _priorityId = value;
                NotifyOfPropertyChange("PriorityId");
            }
        }

        public string PriorityName
        {
            get { return _priorityName; }
            set
            {
                if (string.Equals(_priorityName, value, StringComparison.Ordinal))
                    return;
                _priorityName = value;
                NotifyOfPropertyChange("PriorityName");
            }
        }


        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;
                _description = value;
                NotifyOfPropertyChange("Description");
            }
        }

        public DateTime? StartDate
        {
            get { return _startDate; }
            set
            {
                // Nullable equality: two nulls are equal, null and a date are not, and two dates
                // compare by their DateTime value, so setting the same date again raises no
                // notification.
                if (StartDate.Equals(value))
                    return;
                _startDate = value;
                NotifyOfPropertyChange("StartDate");
            }
        }

        public string ParentName
        {
            get { return _parentName; }
            set
            {
                if (string.Equals(_parentName, value, StringComparison.Ordinal))
                    return;
                _parentName = value;
                NotifyOfPropertyChange("ParentName");
            }
        }

        public string TaskTypeId
        {
            get { return _taskTypeId; }
            set
            {
                if (string.Equals(_taskTypeId, value, StringComparison.Ordinal))
                    return;
                _taskTypeId = value;
                NotifyOfPropertyChange("TaskTypeId");
            }
        }

        public string TaskTypeName
        {
            get { return _taskTypeName; }
            set
            {
                if (string.Equals(_taskTypeName, value, StringComparison.Ordinal))
                    return;
                _taskTypeName = value;
                NotifyOfPropertyChange("TaskTypeName");
            }
        }

        public List<string> Assignees
        {
            get { return _assignees; }
            set
            {
                // The static Equals falls back to List<string>'s reference equality, so assigning
                // a different list with identical contents still notifies, while adding to or
                // removing from the current list in place raises nothing.
                if (Equals(Assignees, value))
                    return;
                _assignees = value;
                NotifyOfPropertyChange("Assignees");
            }
        }

        public List<string> MemberEmails
        {
            get { return memberEmails; }
            set
            {
                // Same reference check as Assignees; because the field starts as an empty list, a
                // new template reports an empty list rather than null until null is assigned.
                if (Equals(MemberEmails, value))
                    return;
                memberEmails = value;
                NotifyOfPropertyChange("MemberEmails");
            }
        }

        #endregion

        #region Constructors

        public ActivityTemplate()
        {
        }

        /// <summary>
        /// A null activity throws a NullReferenceException at the first read. MemberEmails is not
        /// copied and stays the empty list.
        /// </summary>
        public ActivityTemplate(Activity activity)
        {
            this.Name = activity.Name;
            this.Description = activity.Description;
            this.ProjectId = activity.ProjectId;
            this.ProjectName = activity.ProjectName;
            this.ParentId = activity.ParentId;
            this.ParentName = activity.ParentName;
            this.PriorityId = activity.PriorityId;
            this.PriorityName = activity.PriorityName;
            this.StartDate = activity.StartDate;
            this.TaskTypeId = activity.TaskTypeId;
            this.TaskTypeName = activity.TaskTypeName;
            // Whatever list activity.Assignees returns is stored as is, not copied here, so if
            // that is the activity's own list, edits through either object show in both.
            this.Assignees = activity.Assignees;
        }
        #endregion
    }
}
