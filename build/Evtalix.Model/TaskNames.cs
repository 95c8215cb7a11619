/*
 * Holds a compact task record with project, parent, priority, status and creator references plus a
 * last-modification date, where each setter notifies only on a real change. FromActivity builds
 * one from an Activity, passing the project, priority and status ids through ToIntFromStringId to
 * fill the int properties, and the implicit conversion from Activity delegates to it.
 */
namespace Evtalix.Model
{
	using System;
	using System.Diagnostics;
	using Evtalix.Model.Base;

	[DebuggerDisplay("#{Id}:{Name}")]
	public class TaskNames : EntityBase, IHasLastModificationDate, IHasParent
	{
		private int _projectId;
		public int ProjectId
		{
			get => _projectId;
			set
			{
				if (_projectId == value)
					return;

				_projectId = value;
				NotifyOfPropertyChange("ProjectId");
			}
		}

		private string _projectName;
		public string ProjectName
		{
			get => _projectName;
			set
			{
				if (string.Equals(_projectName, value, StringComparison.Ordinal))
					return;

				_projectName = value;
				NotifyOfPropertyChange("ProjectName");
			}
		}

		private string _parentId;
		public string ParentId
		{
			get => _parentId;
			set
			{
				if (string.Equals(_parentId, value, StringComparison.Ordinal))
					return;

				_parentId = value;
				NotifyOfPropertyChange("ParentId");
			}
		}

		private int _priorityId;
		public int PriorityId
		{
			get => _priorityId;
			set
			{
				if (_priorityId == value)
					return;

				_priorityId = value;
				NotifyOfPropertyChange("PriorityId");
			}
		}

		private string _priorityName;
		public string PriorityName
		{
			get => _priorityName;
			set
			{
				if (string.Equals(_priorityName, value, StringComparison.Ordinal))
					return;

				_priorityName = value;
				NotifyOfPropertyChange("PriorityName");
			}
		}

		private int _taskStatusId;
		public int TaskStatusId
		{
			get => _taskStatusId;
			set
			{
				if (_taskStatusId == value)
					return;

				_taskStatusId = value;
				NotifyOfPropertyChange("TaskStatusId");
			}
		}

		private int _creatorId;
		public int CreatorId
		{
			get => _creatorId;
			set
			{
				if (_creatorId == value)
					return;

				_creatorId = value;
				NotifyOfPropertyChange("CreatorId");
			}
		}

		private DateTime? _lastModificationDate;
		public DateTime? LastModificationDate
		{
			get => _lastModificationDate;
			set
			{
				if (Nullable.Equals(LastModificationDate, value))
					return;

				_lastModificationDate = value;
				NotifyOfPropertyChange("LastModificationDate");
			}
		}

		public static TaskNames FromActivity(Activity activity)
		{
			if (activity == null)
				return null;

			// The object initializer runs each setter, so a copied value that equals the field's
			// default (for example a ProjectId that converts to 0, or a null ProjectName) returns
			// early and raises no notification, while every other copied field notifies once
			// during construction.
			return new TaskNames
			{
				Id = activity.Id,
				Name = activity.Name,
				ProjectId = activity.ProjectId.ToIntFromStringId(),
				ProjectName = activity.ProjectName,
				ParentId = activity.ParentId,
				PriorityId = activity.PriorityId.ToIntFromStringId(),
				PriorityName = activity.PriorityName,
				TaskStatusId = activity.TaskStatusId.ToIntFromStringId(),
				CreatorId = activity.CreatorId,
				LastModificationDate = activity.LastModificationDate
			};
		}

		#region --- Implicit Operators ---
		/// <summary>
		/// Allows writing TaskNames t = activity; a null Activity converts to null rather than
		/// throwing.
		/// </summary>
		public static implicit operator TaskNames(Activity activity)
		{
			return FromActivity(activity);
		}
		#endregion
	}
}
