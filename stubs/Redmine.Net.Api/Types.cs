// Stand-in for redmine-net-api's Redmine.Net.Api.Types: the Redmine objects the Redmine services read
// and write, with the JSON names of Redmine's REST API. IdentifiableName and the custom field parts
// also carry the XML shape the shared API's custom_fields.xml uses (id and name as attributes, a
// possible value's value as an element).
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Redmine.Net.Api.Common;

namespace Redmine.Net.Api.Types
{
    /// <summary>A reference to another object: {"id": 1, "name": "..."}.</summary>
    public class IdentifiableName
    {
        [JsonProperty("id"), XmlAttribute("id")]
        public int Id { get; set; }

        [JsonProperty("name"), XmlAttribute("name")]
        public string Name { get; set; }
    }

    public class Watcher : IdentifiableName
    {
    }

    public class TrackerCustomField : IdentifiableName
    {
    }

    public class CustomFieldRole : IdentifiableName
    {
    }

    public class MembershipRole : IdentifiableName
    {
    }

    public class IssueStatus : IdentifiableName
    {
        [JsonProperty("is_default")]
        public bool IsDefault { get; set; }

        [JsonProperty("is_closed")]
        public bool IsClosed { get; set; }
    }

    public class IssuePriority : IdentifiableName
    {
        [JsonProperty("is_default")]
        public bool IsDefault { get; set; }
    }

    public class TimeEntryActivity : IdentifiableName
    {
        [JsonProperty("is_default")]
        public bool IsDefault { get; set; }
    }

    public class CustomFieldPossibleValue
    {
        [JsonProperty("value"), XmlElement("value")]
        public string Value { get; set; }
    }

    /// <summary>A custom field definition (custom_fields.json).</summary>
    public class CustomField : IdentifiableName
    {
        [JsonProperty("customized_type")]
        public string CustomizedType { get; set; }

        [JsonProperty("field_format")]
        public string FieldFormat { get; set; }

        [JsonProperty("regexp")]
        public string Regexp { get; set; }

        [JsonProperty("is_required")]
        public bool IsRequired { get; set; }

        [JsonProperty("multiple")]
        public bool Multiple { get; set; }

        [JsonProperty("default_value")]
        public string DefaultValue { get; set; }

        [JsonProperty("visible")]
        public bool Visible { get; set; }

        [JsonProperty("possible_values")]
        public List<CustomFieldPossibleValue> PossibleValues { get; set; }

        [JsonProperty("trackers")]
        public List<TrackerCustomField> Trackers { get; set; }

        [JsonProperty("roles")]
        public List<CustomFieldRole> Roles { get; set; }
    }

    /// <summary>One value of a custom field on an issue.</summary>
    public class CustomFieldValue
    {
        public string Info { get; set; }
    }

    /// <summary>A custom field's value on an issue; "value" is a string, or an array for a multiple field.</summary>
    public class IssueCustomField : IdentifiableName
    {
        [JsonProperty("value"), JsonConverter(typeof(CustomFieldValuesConverter))]
        public List<CustomFieldValue> Values { get; set; }
    }

    /// <summary>A file uploaded to uploads.json, attached to an issue when the issue is saved.</summary>
    public class Upload
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("filename")]
        public string FileName { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("content_type")]
        public string ContentType { get; set; }
    }

    public class Detail
    {
        [JsonProperty("property")]
        public string Property { get; set; }

        /// <summary>The changed attribute's name ("status_id", "assigned_to_id", a custom field id...).</summary>
        [JsonProperty("name")]
        public string StatusId { get; set; }

        [JsonProperty("old_value")]
        public string OldValue { get; set; }

        [JsonProperty("new_value")]
        public string NewValue { get; set; }
    }

    /// <summary>One change of an issue: the note and the attribute changes.</summary>
    public class Journal
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("user")]
        public IdentifiableName User { get; set; }

        [JsonProperty("notes")]
        public string Notes { get; set; }

        [JsonProperty("created_on")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("private_notes")]
        public bool PrivateNotes { get; set; }

        [JsonProperty("details")]
        public List<Detail> Details { get; set; }
    }

    public class Attachment
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("filename")]
        public string FileName { get; set; }

        [JsonProperty("filesize")]
        public long FileSize { get; set; }

        [JsonProperty("content_type")]
        public string ContentType { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("content_url")]
        public string ContentUrl { get; set; }

        [JsonProperty("author")]
        public IdentifiableName Author { get; set; }

        [JsonProperty("created_on")]
        public DateTime? CreatedOn { get; set; }
    }

    /// <summary>
    /// An issue as issues.json reads it. On create and update RedmineManager writes the references
    /// as their ids (project_id, tracker_id, ...), with the notes, uploads and custom field values.
    /// </summary>
    public class Issue
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("project")]
        public IdentifiableName Project { get; set; }

        [JsonProperty("tracker")]
        public IdentifiableName Tracker { get; set; }

        [JsonProperty("status")]
        public IdentifiableName Status { get; set; }

        [JsonProperty("priority")]
        public IdentifiableName Priority { get; set; }

        [JsonProperty("author")]
        public IdentifiableName Author { get; set; }

        [JsonProperty("assigned_to")]
        public IdentifiableName AssignedTo { get; set; }

        [JsonProperty("category")]
        public IdentifiableName Category { get; set; }

        [JsonProperty("fixed_version")]
        public IdentifiableName FixedVersion { get; set; }

        [JsonProperty("parent")]
        public IdentifiableName ParentIssue { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("start_date")]
        public DateTime? StartDate { get; set; }

        [JsonProperty("due_date")]
        public DateTime? DueDate { get; set; }

        [JsonProperty("done_ratio")]
        public float? DoneRatio { get; set; }

        [JsonProperty("is_private")]
        public bool IsPrivate { get; set; }

        [JsonProperty("estimated_hours")]
        public float? EstimatedHours { get; set; }

        [JsonProperty("spent_hours")]
        public float? SpentHours { get; set; }

        /// <summary>The time entry activity of the issue (Easy Redmine).</summary>
        [JsonProperty("activity_id")]
        public int? ActivityId { get; set; }

        [JsonProperty("custom_fields")]
        public IList<IssueCustomField> CustomFields { get; set; }

        [JsonProperty("created_on")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("updated_on")]
        public DateTime? UpdatedOn { get; set; }

        [JsonProperty("closed_on")]
        public DateTime? ClosedOn { get; set; }

        [JsonProperty("notes")]
        public string Notes { get; set; }

        [JsonProperty("private_notes")]
        public bool PrivateNotes { get; set; }

        [JsonProperty("watchers")]
        public IList<Watcher> Watchers { get; set; }

        [JsonProperty("uploads")]
        public IList<Upload> Uploads { get; set; }

        [JsonProperty("journals")]
        public IList<Journal> Journals { get; set; }

        /// <summary>
        /// The library's Issue also carries relations, children and changesets. This stub has no
        /// properties for them, so those parts of an answer are dropped even when the filters ask
        /// the server to include them.
        /// </summary>
        [JsonProperty("attachments")]
        public IList<Attachment> Attachments { get; set; }
    }

    /// <summary>
    /// The library's Project also carries custom fields, enabled modules, time entry activities and
    /// its created and updated dates. None of these are read here.
    /// </summary>
    public class Project : IdentifiableName
    {
        [JsonProperty("identifier")]
        public string Identifier { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("is_public")]
        public bool IsPublic { get; set; }

        [JsonProperty("parent")]
        public IdentifiableName Parent { get; set; }

        [JsonProperty("status")]
        public ProjectStatus Status { get; set; }

        [JsonProperty("default_version")]
        public IdentifiableName DefaultVersion { get; set; }

        [JsonProperty("trackers")]
        public List<IdentifiableName> Trackers { get; set; }

        [JsonProperty("issue_categories")]
        public List<IdentifiableName> IssueCategories { get; set; }
    }

    /// <summary>A user's or a group's roles in a project (projects/{id}/memberships.json).</summary>
    public class ProjectMembership
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("project")]
        public IdentifiableName Project { get; set; }

        [JsonProperty("user")]
        public IdentifiableName User { get; set; }

        [JsonProperty("group")]
        public IdentifiableName Group { get; set; }

        [JsonProperty("roles")]
        public List<MembershipRole> Roles { get; set; }
    }

    public class TimeEntry
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("project")]
        public IdentifiableName Project { get; set; }

        [JsonProperty("issue")]
        public IdentifiableName Issue { get; set; }

        [JsonProperty("user")]
        public IdentifiableName User { get; set; }

        [JsonProperty("activity")]
        public IdentifiableName Activity { get; set; }

        [JsonProperty("hours")]
        public decimal Hours { get; set; }

        [JsonProperty("comments")]
        public string Comments { get; set; }

        [JsonProperty("spent_on")]
        public DateTime? SpentOn { get; set; }
    }

    public class Version : IdentifiableName
    {
        [JsonProperty("project")]
        public IdentifiableName Project { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("status"), JsonConverter(typeof(StringEnumConverter))]
        public VersionStatus Status { get; set; }

        [JsonProperty("due_date")]
        public DateTime? DueDate { get; set; }
    }

    public class Group : IdentifiableName
    {
        [JsonProperty("users")]
        public List<IdentifiableName> Users { get; set; }
    }

    /// <summary>A permission of a role; the JSON holds it as a bare string ("add_issues").</summary>
    public class Permission
    {
        public string Info { get; set; }
    }

    public class Role : IdentifiableName
    {
        [JsonProperty("permissions", ItemConverterType = typeof(PermissionConverter))]
        public List<Permission> Permissions { get; set; }
    }

    public class Query : IdentifiableName
    {
        [JsonProperty("is_public")]
        public bool IsPublic { get; set; }

        [JsonProperty("project_id")]
        public int? ProjectId { get; set; }
    }

    public class News
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("project")]
        public IdentifiableName Project { get; set; }

        [JsonProperty("author")]
        public IdentifiableName Author { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("summary")]
        public string Summary { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("created_on")]
        public DateTime? CreatedOn { get; set; }
    }

    /// <summary>
    /// Only the id, login, names and mail are read here. The library's User also has fields such as
    /// its status, created and last login dates, custom fields, memberships and groups, which this
    /// stub drops.
    /// </summary>
    public class User
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("firstname")]
        public string FirstName { get; set; }

        [JsonProperty("lastname")]
        public string LastName { get; set; }

        [JsonProperty("mail")]
        public string Email { get; set; }
    }
}
