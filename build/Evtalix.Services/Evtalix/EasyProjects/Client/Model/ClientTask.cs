/*
 * Holds task fields for Json.NET serialization and mirrors Task, but most of its IDs and counts
 * are nullable so an instance can leave them unset. ActualCompletionDate, StartDate, EndDate and
 * FixedDate go through FixedDateConverter. CreationDate and LastModificationDate use Json.NET's
 * default date handling. BillingType has its own starting value, which differs from the one on
 * Task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Evtalix.EasyProjects.Client.Model
{
    /// <summary>
    /// The debugger shows this fixed text for every instance, not any field value.
    /// </summary>
    [DebuggerDisplay("Entity.TaskUpdate")]
	public class ClientTask
	{


		public int TaskID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public int? ParentID { get; set; }

		public int? Progress { get; set; }

		[JsonConverter(typeof(FixedDateConverter))]
		public DateTime? ActualCompletionDate { get; set; }

		public DateTime? CreationDate { get; set; }

		[JsonConverter(typeof(FixedDateConverter))]
		public DateTime? StartDate { get; set; }

		[JsonConverter(typeof(FixedDateConverter))]
		public DateTime? EndDate { get; set; }

		public int? Duration { get; set; }

		public bool? IsEndDateSelected { get; set; }

		public decimal? EstimatedHours { get; set; }

		public decimal? BaseEstimatedHours { get; set; }

		public decimal? HoursLeft { get; set; }

		[JsonConverter(typeof(FixedDateConverter))]
		public DateTime? FixedDate { get; set; }

		public decimal? BillingAmount { get; set; }

        /// <summary>
        /// A new instance starts with BillingType 1, while a new Task starts with 4. A value read
        /// from JSON replaces it, and null is also allowed.
        /// </summary>
        public int? BillingType { get; set; } = 1;

		public decimal? Cost { get; set; }

		/// <summary>
		/// IsMilestone and Billed are plain bools, so an instance always has a value for them,
		/// false when never set.
		/// </summary>
		public bool IsMilestone { get; set; }

		public int? HasChild { get; set; }

		public decimal? Budget { get; set; }

		public bool Billed { get; set; }

		public DateTime? LastModificationDate { get; set; }

		public bool? Approved { get; set; }

		/// <summary>
		/// Each DataMember name below matches its property name, so the attribute does not rename
		/// the member.
		/// </summary>
		[DataMember(Name = "ProjectID")]
		public int? ProjectID { get; set; }

		[DataMember(Name = "CategoryID")]
		public int? CategoryID { get; set; }

		[DataMember(Name = "TaskTypeID")]
		public int? TaskTypeID { get; set; }

		[DataMember(Name = "TaskStatusID")]
		public int? TaskStatusID { get; set; }

		[DataMember(Name = "PriorityID")]
		public int? PriorityID { get; set; }

		[DataMember(Name = "CreatorID")]
		public int? CreatorID { get; set; }
        
        [DataMember(Name = "CustomFields")]
        public List<CustomFieldValue> CustomFields { get; set; }
        
        
    }
    
}
