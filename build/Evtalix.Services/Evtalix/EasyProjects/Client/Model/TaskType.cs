/*
 * Holds a task type's ID and name, which Task and TaskStatus reference through TaskTypeID.
 */
using System.Diagnostics;

namespace Evtalix.EasyProjects.Client.Model
{
    [DebuggerDisplay("Entity.TaskType")]
	public class TaskType
	{

		public int TaskTypeID { get; set; }

		public string Name { get; set; }

	}
}
