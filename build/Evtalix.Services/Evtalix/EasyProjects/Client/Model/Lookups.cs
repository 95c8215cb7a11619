namespace Evtalix.EasyProjects.Client.Model
{
	/// <summary>
	/// InternalPriorityID is the language-independent kind: 0 is Normal.
	/// </summary>
	public class Priority
	{
		public int PriorityID { get; set; }

		public string Name { get; set; }

		public int PriorityOrder { get; set; }

		public int InternalPriorityID { get; set; }
	}

	/// <summary>
	/// Managers and Members are the names as one text each.
	/// </summary>
	public class Portfolio
	{
		public int PortfolioID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public string Managers { get; set; }

		public string Members { get; set; }
	}

	public class Category
	{
		public int CategoryID { get; set; }

		public string Name { get; set; }
	}

	/// <summary>
	/// Links a user to a project with a role; assignees refer to it by ProjectMemberID.
	/// </summary>
	public class ProjectMember
	{
		public int ProjectMemberID { get; set; }

		public int ProjectID { get; set; }

		public int UserID { get; set; }

		public int RoleID { get; set; }
	}

	/// <summary>
	/// A member permission a role carries (Role.MemberPermission, Role.DefaultMemberPermission).
	/// </summary>
	public class MemberPermission
	{
		public string MemberPermissionID { get; set; }

		public string Name { get; set; }
	}
}
