using System;

namespace Evtalix.EasyProjects.Client.Model
{
	/// <summary>
	/// A message posted on a task (TaskID) or on a project (ProjectID).
	/// </summary>
	public class Message
	{
		public int MessageID { get; set; }

		public string MessageText { get; set; }

		public DateTime PostDate { get; set; }

		public int? ProjectID { get; set; }

		public int? TaskID { get; set; }

		public int UserID { get; set; }
	}
}
