/*
 * Defines a role with a description, four per-area EntityPermission sets (tasks, projects, time
 * logs, messages), portfolio and non-member flags, and a list of permission strings. Setters store
 * a new value and call NotifyOfPropertyChange only when it differs from the current one.
 */
namespace Evtalix.Model
{
	using System;
	using System.Collections.Generic;
	using Evtalix.Model.Base;

	/// <summary>
	/// Plain flag holder with no change notification; it does not override Equals, so two instances
	/// are equal only when they are the same object.
	/// </summary>
	public class EntityPermission
	{
		public bool CanEdit { get; set; }
		public bool CanView { get; set; }
		public bool CanAdd { get; set; }
		public bool CanDelete { get; set; }
	}

	public class Role : EntityBase
	{
		private string _description;
		public string Description
		{
			get => _description;
			set
			{
				if (string.Equals(_description, value, StringComparison.Ordinal))
					return;

				_description = value;
				NotifyOfPropertyChange("Description");
			}
		}

		private EntityPermission _tasksPermission;
		public EntityPermission TasksPermission
		{
			get => _tasksPermission;
			set
			{
				// object.Equals falls back to reference equality for EntityPermission, so a new
				// instance with identical flags still replaces the field and notifies, while
				// changing flags on the stored instance notifies nothing.
				if (Equals(_tasksPermission, value))
					return;

				_tasksPermission = value;
				NotifyOfPropertyChange("TasksPermission");
			}
		}

		private EntityPermission _projectsPermission;
		public EntityPermission ProjectsPermission
		{
			get => _projectsPermission;
			set
			{
				if (Equals(_projectsPermission, value))
					return;

				_projectsPermission = value;
				NotifyOfPropertyChange("ProjectsPermission");
			}
		}

		private EntityPermission _timeLogsPermission;
		public EntityPermission TimeLogsPermission
		{
			get => _timeLogsPermission;
			set
			{
				if (Equals(_timeLogsPermission, value))
					return;

				_timeLogsPermission = value;
				NotifyOfPropertyChange("TimeLogsPermission");
			}
		}

		private EntityPermission _messagesPermission;
		public EntityPermission MessagesPermission
		{
			get => _messagesPermission;
			set
			{
				if (Equals(_messagesPermission, value))
					return;

				_messagesPermission = value;
				NotifyOfPropertyChange("MessagesPermission");
			}
		}

		private bool _canAddPortfolios;
		public bool CanAddPortfolios
		{
			get => _canAddPortfolios;
			set
			{
				if (_canAddPortfolios == value)
					return;

				_canAddPortfolios = value;
				NotifyOfPropertyChange("CanAddPortfolios");
			}
		}

		private bool _isNonMemberRole;
		public bool IsNonMemberRole
		{
			get => _isNonMemberRole;
			set
			{
				if (_isNonMemberRole == value)
					return;

				_isNonMemberRole = value;
				NotifyOfPropertyChange("IsNonMemberRole");
			}
		}

		private IEnumerable<string> _permissions;
		public IEnumerable<string> Permissions
		{
			get => _permissions;
			set
			{
				// object.Equals does not compare the strings one by one unless the collection's
				// own type overrides Equals; the reference is stored as given.
				if (Equals(Permissions, value))
					return;

				_permissions = value;
				NotifyOfPropertyChange("Permissions");
			}
		}
	}
}
