using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Redmine.Net.Api.Common;
using Redmine.Net.Api.Extentions;

namespace Redmine.Net.Api.Types
{
	/// <summary>
	/// Same codes as Evtalix.Redmine.ClientModel.ProjectStatus but a separate type, so converting
	/// needs a cast.
	/// </summary>
	public enum ProjectStatus
	{
		Active = 1,
		Closed = 5,
		Archived = 9
	}

	/// <summary>
	/// Starts at 1, so default(IssueRelationType), which is 0, matches no member.
	/// </summary>
	public enum IssueRelationType
	{
		relates = 1,
		duplicates = 2,
		duplicated = 3,
		blocks = 4,
		blocked = 5,
		precedes = 6,
		follows = 7,
		copied_to =  8,
		copied_from = 9
	}

	/// <summary>
	/// Starts at 1, so a default of 0 matches no member.
	/// </summary>
	public enum VersionSharing
	{
		none = 1,
		descendants = 2,
		hierarchy = 3,
		tree = 4,
		system = 5

	}
	public enum VersionStatus
	{
		open = 1,
		locked = 2,
		closed = 3
	}

	/// <summary>
	/// Starts at 0, so an unset value reads as STATUS_ANONYMOUS.
	/// </summary>
	public enum UserStatus
	{
		STATUS_ANONYMOUS = 0,
		STATUS_ACTIVE = 1,
		STATUS_REGISTERED = 2,
		STATUS_LOCKED = 3
	}

}
