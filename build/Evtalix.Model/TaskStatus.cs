/*
 * Models a task status with Supportable-wrapped completion, hold, approval, icon-emptiness and
 * icon values, an optional internal id and workflow id, a task type id, a default flag and a
 * last-modification date. Every setter compares the incoming value with the current one first and
 * calls NotifyOfPropertyChange with the property's own name only when they differ.
 */
namespace Evtalix.Model
{
	using System;
	using Evtalix.Model.Base;

	public class TaskStatus : EntityBase
	{
		private Supportable<bool> _treatAsCompleted;
		public Supportable<bool> TreatAsCompleted
		{
			get => _treatAsCompleted;
			set
			{
				if (TreatAsCompleted == value)
					return;

				_treatAsCompleted = value;
				NotifyOfPropertyChange("TreatAsCompleted");
			}
		}

		private Supportable<bool> _treatAsHold;
		public Supportable<bool> TreatAsHold
		{
			get => _treatAsHold;
			set
			{
				if (TreatAsHold == value)
					return;

				_treatAsHold = value;
				NotifyOfPropertyChange("TreatAsHold");
			}
		}

		private Supportable<bool> _requiresApproval;
		public Supportable<bool> RequiresApproval
		{
			get => _requiresApproval;
			set
			{
				if (RequiresApproval == value)
					return;

				_requiresApproval = value;
				NotifyOfPropertyChange("RequiresApproval");
			}
		}

		private int? _internalTaskStatusId;
		public int? InternalTaskStatusId
		{
			get => _internalTaskStatusId;
			set
			{
				if (Nullable.Equals(InternalTaskStatusId, value))
					return;

				_internalTaskStatusId = value;
				NotifyOfPropertyChange("InternalTaskStatusId");
			}
		}

		private DateTime? _lastModificationDate;
		public DateTime? LastModificationDate
		{
			get => _lastModificationDate;
			set
			{
				// Nullable.Equals counts two nulls as equal and otherwise compares the underlying
				// DateTime values, so moving from null to a date, or back, always notifies.
				if (Nullable.Equals(LastModificationDate, value))
					return;

				_lastModificationDate = value;
				NotifyOfPropertyChange("LastModificationDate");
			}
		}

		private Supportable<bool> _hasIcon;
		/// <summary>
		/// IsIconEmpty keeps its value in the _hasIcon field and reports changes under the name
		/// IsIconEmpty.
		/// </summary>
		public Supportable<bool> IsIconEmpty
		{
			get => _hasIcon;
			set
			{
				if (IsIconEmpty == value)
					return;

				_hasIcon = value;
				NotifyOfPropertyChange("IsIconEmpty");
			}
		}

		private int _taskTypeId;
		public int TaskTypeId
		{
			get => _taskTypeId;
			set
			{
				if (_taskTypeId == value)
					return;

				_taskTypeId = value;
				NotifyOfPropertyChange("TaskTypeId");
			}
		}

		private Supportable<byte[]> _icon;
		public Supportable<byte[]> Icon
		{
			get => _icon;
			set
			{
				if (Icon == value)
					return;

				_icon = value;
				NotifyOfPropertyChange("Icon");
			}
		}

		private bool _isDefault;
		public bool IsDefault
		{
			get => _isDefault;
			set
			{
				if (_isDefault == value)
					return;

				_isDefault = value;
				NotifyOfPropertyChange("IsDefault");
			}
		}

		private int? _workflowId;
		/// <summary>
		/// A nullable int here, while ProjectStatus stores its WorkflowId as a string.
		/// </summary>
		public int? WorkflowId
		{
			get => _workflowId;
			set
			{
				if (Nullable.Equals(WorkflowId, value))
					return;

				_workflowId = value;
				NotifyOfPropertyChange("WorkflowId");
			}
		}
	}
}
