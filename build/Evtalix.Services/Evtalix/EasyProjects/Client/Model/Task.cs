/*
 * Holds a task as read through Json.NET and exposes two filter strings for leaving out completed
 * work. ProjectID, TaskTypeID, TaskStatusID and PriorityID are plain ints, and the task carries
 * IsProjectMember, CanEdit and CanDelete flags. Four date fields go through FixedDateConverter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Evtalix.EasyProjects.Client.Model
{
    [DebuggerDisplay("Entity.Task")]
	public class Task
	{

        /// <summary>
        /// An OData-style filter that follows the task's project to its status and keeps rows where
        /// ProjectStatus.TreatAsCompleted is false.
        /// </summary>
        public static readonly string Filter_ProjectStatusCompletedFalse = "Project/ProjectStatus/TreatAsCompleted eq false";
        /// <summary>
        /// Applies the same test to the task's own status, reading TaskStatus.TreatAsCompleted.
        /// </summary>
        public static readonly string Filter_TaskStatusCompletedFalse    = "TaskStatus/TreatAsCompleted eq false";
		public int TaskID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public int? ParentID { get; set; }

		/// <summary>
		/// Progress is a plain int here but nullable on ClientTask, so a task read without it
		/// reports 0.
		/// </summary>
		public int Progress { get; set; }

		[JsonConverter(typeof(FixedDateConverter))]
		public DateTime? ActualCompletionDate { get; set; }

		public DateTime? CreationDate { get; set; }

		[JsonConverter(typeof(FixedDateConverter))]
		public DateTime? StartDate { get; set; }

		[JsonConverter(typeof(FixedDateConverter))]
		public DateTime? EndDate { get; set; }

		public int? Duration { get; set; }

		public decimal? HoursLeft { get; set; }

		public decimal? BillingAmount { get; set; }

        /// <summary>
        /// A new Task starts with BillingType 4 and a new ClientTask with 1, so the two disagree
        /// until one is assigned.
        /// </summary>
        public int? BillingType { get; set; } = 4;

		public bool Billed { get; set; }

		public decimal? Budget { get; set; }

		public DateTime? LastModificationDate { get; set; }

		/// <summary>
		/// These IDs are non-nullable, unlike on ClientTask, so a value absent from the data reads
		/// as 0.
		/// </summary>
		[DataMember(Name = "ProjectID")]
		public int ProjectID { get; set; }

		[DataMember(Name = "CategoryID")]
		public int? CategoryID { get; set; }

		[DataMember(Name = "TaskTypeID")]
		public int TaskTypeID { get; set; }

		[DataMember(Name = "TaskStatusID")]
		public int TaskStatusID { get; set; }

		[DataMember(Name = "PriorityID")]
		public int PriorityID { get; set; }

		[DataMember(Name = "CreatorID")]
		public int? CreatorID { get; set; }

		[DataMember(Name = "IsProjectMember")]
		public bool IsProjectMember { get; set; }

		[DataMember(Name = "CanEdit")]
		public bool CanEdit { get; set; }

		[DataMember(Name = "CanDelete")]
		public bool CanDelete { get; set; }
        
        [DataMember(Name = "CustomFields")]
        public List<CustomFieldValue> CustomFields { get; set; }

	}
}
