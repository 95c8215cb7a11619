/*
 * Extends User with the task, project member and user ids of an assignment and a done flag, and
 * exposes the inherited Id and Name under the names TaskAssigneeId and UserName.
 */
namespace Evtalix.Model
{
	using System;

	public class TaskAssignee : User
	{
		private int _taskId;
		public int TaskId
		{
			get => _taskId;
			set
			{
				if (_taskId == value)
					return;

				_taskId = value;
				NotifyOfPropertyChange("TaskId");
			}
		}

		private int _projectMemberId;
		public int ProjectMemberId
		{
			get => _projectMemberId;
			set
			{
				if (_projectMemberId == value)
					return;

				_projectMemberId = value;
				NotifyOfPropertyChange("ProjectMemberId");
			}
		}

		private int _userId;
		public int UserId
		{
			get => _userId;
			set
			{
				if (_userId == value)
					return;

				_userId = value;
				NotifyOfPropertyChange("UserId");
			}
		}

		/// <summary>
		/// Reads and writes the inherited Id, so setting TaskAssigneeId also changes Id; the
		/// notification raised here names only TaskAssigneeId.
		/// </summary>
		public string TaskAssigneeId
		{
			get => Id;
			set
			{
				if (string.Equals(TaskAssigneeId, value, StringComparison.Ordinal))
					return;

				Id = value;
				NotifyOfPropertyChange("TaskAssigneeId");
			}
		}

		/// <summary>
		/// Alias for Name; the comparison is ordinal and case-sensitive.
		/// </summary>
		public string UserName
		{
			get => Name;
			set
			{
				if (string.Equals(UserName, value, StringComparison.Ordinal))
					return;

				Name = value;
				NotifyOfPropertyChange("UserName");
			}
		}

		private bool _workIsDone;
		public bool WorkIsDone
		{
			get => _workIsDone;
			set
			{
				if (_workIsDone == value)
					return;

				_workIsDone = value;
				NotifyOfPropertyChange("WorkIsDone");
			}
		}
	}
}
