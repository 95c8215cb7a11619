using System;

namespace Evtalix.EasyProjects.Client.Model
{
	/// <summary>
	/// A calendar event (inner/Events); CreatorID is null when the service gives no creator.
	/// </summary>
	public class Event
	{
		public int EventID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public DateTime? StartDate { get; set; }

		public DateTime? EndDate { get; set; }

		public int? CreatorID { get; set; }
	}
}
