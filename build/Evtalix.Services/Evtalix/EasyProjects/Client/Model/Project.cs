using System;

namespace Evtalix.EasyProjects.Client.Model
{
	/// <summary>
	/// A project as the projects resource sends it. Members is the comma-separated list of the
	/// member names; CreatorID is null when the service gives no creator.
	/// </summary>
	public class Project
	{
		/// <summary>
		/// Ready-made filter that keeps out projects whose status counts as completed.
		/// </summary>
		public static readonly string Filter_ProjectStatusCompletedFalse = "ProjectStatus/TreatAsCompleted eq false";

		public int ProjectID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public int? PortfolioId { get; set; }

		public int? CustomerID { get; set; }

		public int ProjectStatusID { get; set; }

		public int PriorityID { get; set; }

		public DateTime? StartDate { get; set; }

		public DateTime? EndDate { get; set; }

		public bool IsEndDateSelected { get; set; }

		public int Progress { get; set; }

		public int? BillingType { get; set; }

		public DateTime? CreationDate { get; set; }

		public int? CreatorID { get; set; }

		public DateTime? LastModificationDate { get; set; }

		public string Members { get; set; }
	}

	/// <summary>
	/// The projects the current user is a member of (the myprojects resource); passed to
	/// EpRestApi.Query as the resource type.
	/// </summary>
	public class MyProjects : Project
	{
	}

	/// <summary>
	/// The activities the current user is assigned to (the myactivities resource).
	/// </summary>
	public class MyActivities : Task
	{
	}
}
