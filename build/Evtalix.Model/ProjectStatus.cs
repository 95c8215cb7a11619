/*
 * Describes a project status: its optional internal id, completion flag, icon, last-modification
 * date and owning workflow id and name. Each setter returns early when the new value equals the
 * stored one, and otherwise stores it and calls NotifyOfPropertyChange with the property name.
 */
namespace Evtalix.Model
{
	using System;
	using Evtalix.Model.Base;

	public class ProjectStatus : EntityBase
	{
		private int? _internalProjectStatusId;
		public int? InternalProjectStatusId
		{
			get => _internalProjectStatusId;
			set
			{
				// Nullable.Equals treats two nulls as equal and null versus 3 as different, so
				// clearing an id that is already null raises nothing.
				if (Nullable.Equals(InternalProjectStatusId, value))
					return;

				_internalProjectStatusId = value;
				NotifyOfPropertyChange("InternalProjectStatusId");
			}
		}

		private Supportable<bool> _treatAsCompleted;
		public Supportable<bool> TreatAsCompleted
		{
			get => _treatAsCompleted;
			set
			{
				// Equality uses the == operator of Supportable<bool>, so whether a distinct
				// wrapper holding the same value counts as a change depends on that type.
				if (TreatAsCompleted == value)
					return;

				_treatAsCompleted = value;
				NotifyOfPropertyChange("TreatAsCompleted");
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

		private string _workflowId;
		public string WorkflowId
		{
			get => _workflowId;
			set
			{
				if (string.Equals(_workflowId, value, StringComparison.Ordinal))
					return;

				_workflowId = value;
				NotifyOfPropertyChange("WorkflowId");
			}
		}

		private string _workflowName;
		public string WorkflowName
		{
			get => _workflowName;
			set
			{
				if (string.Equals(_workflowName, value, StringComparison.Ordinal))
					return;

				_workflowName = value;
				NotifyOfPropertyChange("WorkflowName");
			}
		}
	}
}
