/*
 * Holds a status tied to one task type through TaskTypeID, with flags marking it as completed, on
 * hold or needing approval. Task.Filter_TaskStatusCompletedFalse tests its TreatAsCompleted flag.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Evtalix.EasyProjects.Client.Model
{
    [DebuggerDisplay("Entity.TaskStatus")]
	public class TaskStatus
	{

		public int TaskStatusID { get; set; }

		public string Name { get; set; }

		public bool TreatAsCompleted { get; set; }

		public bool TreatAsHold { get; set; }

		public bool RequiresApproval { get; set; }

		public int? InternalTaskStatusID { get; set; }

		public DateTime? LastModificationDate { get; set; }

		public bool? IsIconEmpty { get; set; }

		[DataMember(Name = "TaskTypeID")]
		public int TaskTypeID { get; set; }

	}
}
