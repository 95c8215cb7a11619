/*
 * Holds a project status with its name and completion flag. Every property is an optional data
 * member that still emits its default value, so a zero ID or false flag is written in data
 * contract output rather than dropped.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Evtalix.EasyProjects.Client.Model
{
    [DebuggerDisplay("Entity.ProjectStatus")]
	public class ProjectStatus
	{

		[DataMember(Name = "ProjectStatusID", IsRequired = false, EmitDefaultValue = true)]
		public int ProjectStatusID { get; set; }

		[DataMember(Name = "Name", IsRequired = false, EmitDefaultValue = true)]
		public string Name { get; set; }

		[DataMember(Name = "InternalProjectStatusID", IsRequired = false, EmitDefaultValue = true)]
		public int? InternalProjectStatusID { get; set; }

		/// <summary>
		/// Task.Filter_ProjectStatusCompletedFalse tests this flag through the path
		/// Project/ProjectStatus/TreatAsCompleted.
		/// </summary>
		[DataMember(Name = "TreatAsCompleted", IsRequired = false, EmitDefaultValue = true)]
		public bool TreatAsCompleted { get; set; }

		[DataMember(Name = "LastModificationDate", IsRequired = false, EmitDefaultValue = true)]
		public DateTime? LastModificationDate { get; set; }

	}
}
