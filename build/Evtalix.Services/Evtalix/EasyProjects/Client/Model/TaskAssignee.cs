/*
 * Links one project member to one task through TaskID and ProjectMemberID. WorkIsDone is nullable,
 * so it can be true, false or unset.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Evtalix.EasyProjects.Client.Model
{
    [DebuggerDisplay("Entity.TaskAssignee")]
	public class TaskAssignee
	{

		public int TaskAssigneeID { get; set; }

		public bool? WorkIsDone { get; set; }

		[DataMember(Name = "TaskID")]
		public int TaskID { get; set; }

		[DataMember(Name = "ProjectMemberID")]
		public int ProjectMemberID { get; set; }

	}
}
