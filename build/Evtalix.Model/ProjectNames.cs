/*
 * Holds a lightweight project record (id, name, completion flag, parent id and name,
 * last-modification date) whose setters store a value and call NotifyOfPropertyChange only when it
 * differs from the current one. MapFrom copies those six fields from a Project, and the implicit
 * conversion goes through MapFrom, so assigning a Project where a ProjectNames is expected builds
 * a fresh copy.
 */
namespace Evtalix.Model
{
	using System;
	using System.Diagnostics;
	using Evtalix.Model.Base;

	/// <summary>
	/// In the debugger an instance with Id 7 and Name Alpha shows as #7:Alpha.
	/// </summary>
	[DebuggerDisplay("#{Id}:{Name}")]
	public class ProjectNames : EntityBase, IHasLastModificationDate, IHasParent
	{
		private bool _projectStatusTreatAsCompleted;
		public bool ProjectStatusTreatAsCompleted
		{
			get => _projectStatusTreatAsCompleted;
			set
			{
				if (_projectStatusTreatAsCompleted == value)
					return;

				_projectStatusTreatAsCompleted = value;
				NotifyOfPropertyChange("ProjectStatusTreatAsCompleted");
			}
		}

		private string _parentId;
		public string ParentId
		{
			get => _parentId;
			set
			{
				// Ordinal comparison is case-sensitive: changing ParentId from "p1" to "P1"
				// notifies, null to null does not, and null to an empty string counts as a change.
				if (string.Equals(_parentId, value, StringComparison.Ordinal))
					return;

				_parentId = value;
				NotifyOfPropertyChange("ParentId");
			}
		}

		private string _parentName;
		public string ParentName
		{
			get => _parentName;
			set
			{
				if (string.Equals(_parentName, value, StringComparison.Ordinal))
					return;

				_parentName = value;
				NotifyOfPropertyChange("ParentName");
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

		public static ProjectNames MapFrom(Project project)
		{
			// A null project yields null rather than an empty record, so the implicit conversion
			// also turns null into null.
			if (project == null)
				return null;

			return new ProjectNames
			{
				Id = project.Id,
				Name = project.Name,
				ProjectStatusTreatAsCompleted = project.ProjectStatusTreatAsCompleted,
				ParentId = project.ParentId,
				ParentName = project.ParentName,
				LastModificationDate = project.LastModificationDate
			};
		}

		#region --- Implicit Operators ---
		public static implicit operator ProjectNames(Project project)
		{
			return MapFrom(project);
		}
		#endregion
	}
}
