/*
 * Holds a user account: login, name, email, hourly rate, avatar details and display preferences
 * for completed items. It links to a role through RoleID and optionally to a customer through
 * CustomerID.
 */
using System;

namespace Evtalix.EasyProjects.Client.Model
{
	public class User
	{

		public int UserID { get; set; }

		public string Login { get; set; }

		public string Name { get; set; }

		public string EMail { get; set; }

		public bool Enabled { get; set; }

		public bool CanLogin { get; set; }

		public decimal HourlyRate { get; set; }

		public bool ShowCompletedTasks { get; set; }

		public bool ShowCompletedProjects { get; set; }

		public bool ShowCompletedPortfolios { get; set; }

		public bool ShowAvatars { get; set; }

		public bool? IsAvatarEmpty { get; set; }

		public string AvatarHash { get; set; }

		public string OpenId { get; set; }

		public DateTime? LastActivityDate { get; set; }

		public int? CustomerID { get; set; }

		/// <summary>
		/// RoleID is non-nullable, so every user refers to a Role.RoleID, 0 when never set.
		/// </summary>
		public int RoleID { get; set; }

	}
}
