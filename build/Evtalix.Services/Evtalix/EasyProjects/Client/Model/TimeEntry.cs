/*
 * Records time one user logged against one task, with the entry date, a decimal duration, a
 * billable flag and edit and delete permissions.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Evtalix.EasyProjects.Client.Model
{
    [DebuggerDisplay("Entity.TimeEntry")]
	public class TimeEntry
	{

		public int TimeEntryID { get; set; }

		/// <summary>
		/// EntryDate is non-nullable yet goes through FixedDateConverter like the task dates, so it
		/// always holds a value.
		/// </summary>
		[JsonConverter(typeof(FixedDateConverter))]
		public DateTime EntryDate { get; set; }

		public string Description { get; set; }

		public bool Billable { get; set; }

		public decimal Duration { get; set; }

		public DateTime? LastModificationDate { get; set; }

		[DataMember(Name = "TaskID")]
		public int TaskID { get; set; }

		[DataMember(Name = "UserID")]
		public int UserID { get; set; }

		public bool CanEdit { get; set; }

		public bool CanDelete { get; set; }

	}
}
