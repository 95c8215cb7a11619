/*
 * Records one workflow event with its WorkflowEventType, text and two timestamps. It is tied to a
 * user and, through nullable IDs, optionally to a task, project and assignee.
 */
using System;

namespace Evtalix.EasyProjects.Client.Model
{
    
	public class WorkflowEvent
	{

		public int WorkflowEventID { get; set; }

		public WorkflowEventType WorkflowEventType { get; set; }

		public string WorkflowEventText { get; set; }

		public DateTime EventDate { get; set; }

		public DateTime CreatedAt { get; set; }

		public int? TaskID { get; set; }

		public int? ProjectID { get; set; }

		public int UserID { get; set; }

		public int? AssigneeUserID { get; set; }

	}
}
