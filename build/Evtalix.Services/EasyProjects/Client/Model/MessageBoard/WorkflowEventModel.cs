/*
 * Describes one workflow event in a task or project history: when and by whom, its type and text,
 * the per-field changes, and unread and deleted flags.
 */
using System;
using System.Collections.Generic;

namespace Evtalix.Services.EasyProjects.Client.Model.MessageBoard
{
    public class WorkflowEventModel
	{
		public DateTime Date { get; set; }
		public string DateString { get; set; }

		public int? UserId { get; set; }
		public string UserName { get; set; }

		public string Type { get; set; }
		public string Text { get; set; }

		public List<WorkflowPropertyChangeModel> Changes { get; set; }

		public bool IsNew { get; set; }
		
		public bool IsDeletedEvent { get; set; }

		public DateTime? CreatedAt { get; set; }
	}
}
