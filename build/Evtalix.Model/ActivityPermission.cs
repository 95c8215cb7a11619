/*
 * Plain permission objects that say, for each activity field, whether it is read-only and, for
 * optional fields, whether it is required. ActivityPermisssions groups one such object per
 * standard field, plus a list for custom fields. None of these classes call change notifications
 * or check values, so callers read and assign the auto-properties directly.
 */
using System;
using System.Collections.Generic;

namespace Evtalix.Model
{
    /// <summary>
    /// Carries only a read-only flag, which defaults to false.
    /// </summary>
    public class ActivityRequiredFieldPermisssion
    {
        public bool ReadOnly { get; set; }
    }

    /// <summary>
    /// Links a custom field, by its Id and name, to its required and read-only flags.
    /// </summary>
    public class ActivityCustomFieldPermisssion
    {
        public int CustomFieldId { get; set; }
        public string CustomFieldName { get; set; }
        /// <summary>
        /// Permission has no initializer, so it stays null until assigned, unlike the members of
        /// ActivityPermisssions.
        /// </summary>
        public ActivityOptionalFieldPermisssion Permission { get; set; }
    }

    public class ActivityOptionalFieldPermisssion
    {
        public bool Required { get; set; }
        public bool ReadOnly { get; set; }
    }

    public class ActivityFieldPermisssion
    {
        public bool ReadOnly { get; set; }
    }

    /// <summary>
    /// Every member starts as a fresh object, so a new instance reports each field as editable and
    /// not required, and CustomFieldPermisssion starts as an empty list rather than null.
    /// </summary>
    public class ActivityPermisssions 
    {
        public ActivityFieldPermisssion Project { get; set; } = new ActivityFieldPermisssion();
        public ActivityFieldPermisssion Tracker { get; set; } = new ActivityFieldPermisssion();
        public ActivityFieldPermisssion Subject { get; set; } = new ActivityFieldPermisssion();
        public ActivityOptionalFieldPermisssion Description { get; set; } = new ActivityOptionalFieldPermisssion();
        public ActivityFieldPermisssion Priority { get; set; } = new ActivityFieldPermisssion();
        public ActivityFieldPermisssion IsPrivate { get; set; } = new ActivityFieldPermisssion();
        public ActivityOptionalFieldPermisssion Assignee { get; set; } = new ActivityOptionalFieldPermisssion();
        public ActivityOptionalFieldPermisssion Category { get; set; } = new ActivityOptionalFieldPermisssion();
        public ActivityOptionalFieldPermisssion ParentTask { get; set; } = new ActivityOptionalFieldPermisssion();
        public ActivityOptionalFieldPermisssion StartDate { get; set; } = new ActivityOptionalFieldPermisssion();
        public ActivityOptionalFieldPermisssion EndDate { get; set; } = new ActivityOptionalFieldPermisssion();
        public ActivityOptionalFieldPermisssion Estimate { get; set; } = new ActivityOptionalFieldPermisssion();
        public ActivityOptionalFieldPermisssion Progress { get; set; } = new ActivityOptionalFieldPermisssion();
        public ActivityOptionalFieldPermisssion Version { get; set; } = new ActivityOptionalFieldPermisssion();
        public IList<ActivityCustomFieldPermisssion> CustomFieldPermisssion { get; set; } = new List<ActivityCustomFieldPermisssion>();
    }
}
