/*
 * Holds the server account's details as plain data with no logic, so each value is only what the
 * service sends.
 */
namespace Evtalix.EasyProjects.Client.Model
{
	/// <summary>
	/// The account of the server (system/account).
	/// </summary>
	public class AccountInfo
	{
		public string ApplicationRoot { get; set; }

		public string BuildVersion { get; set; }

		public string Company { get; set; }

		public string Email { get; set; }

		public bool IsEnterpriseLicense { get; set; }

		public bool IsLicenseExpired { get; set; }

		/// <summary>
		/// The user limit of the account's licence.
		/// </summary>
		public int MaxUsersCount { get; set; }
	}
}
