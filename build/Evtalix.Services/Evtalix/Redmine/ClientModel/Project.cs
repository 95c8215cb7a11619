/*
 * Describes projects as returned singly under the "project" key through ProjectItem or paged under
 * "projects" through ProjectList. Project extends Ref, so its id and name come from the base
 * class's lowercase properties, while every other field is mapped by an explicit JsonProperty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using Evtalix.Model;

namespace Evtalix.Redmine.ClientModel
{
    public class ProjectList : PagedList<Project>
    {
        [JsonProperty("projects")]
        public override IList<Project> List { get; set; }
    }

    public class ProjectItem
    {
        [JsonProperty("project")]
        public Project Item { get; set; }
    }

    [JsonObject("project")]
    public class Project : Ref
    {
        /// <summary>
        /// Nullable, so a missing or null created_on stays null instead of failing to convert.
        /// </summary>
        [JsonProperty("created_on")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("enabled_modules")]
        public IList<Ref> EnabledModules { get; set; }

        [JsonProperty("homepage")]
        public string HomePage { get; set; }

        [JsonProperty("identifier")]
        public string Identifier { get; set; }

        [JsonProperty("inherit_members")]
        public bool InheritMembers { get; set; }

        [JsonProperty("is_public")]
        public bool IsPublic { get; set; }

        [JsonProperty("issue_categories")]
        public IList<Ref> IssueCategories { get; set; }

        [JsonProperty("parent")]
        public Ref Parent { get; set; }

        /// <summary>
        /// Read from the numeric status code into the sparse ProjectStatus values.
        /// </summary>
        [JsonProperty("status")]
        public ProjectStatus Status { get; set; }

        [JsonProperty("trackers")]
        public IList<Ref> Trackers { get; set; }

        [JsonProperty("time_entry_activities")]
        public IList<TimeActivity> TimeEntryActivities { get; set; }

        [JsonProperty("updated_on")]
        public DateTime? UpdatedOn { get; set; }
    }

    /// <summary>
    /// The minimal id-and-name reference that other records nest; an absent id reads as 0 and an
    /// absent name as null.
    /// </summary>
    public class Ref
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
