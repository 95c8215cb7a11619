/*
 * Represents one logged time record: date, description, billable flag, decimal duration, the task,
 * user and time activity it belongs to, and an edit-permission flag. Setters skip unchanged values
 * and otherwise store and notify, and ToString identifies the entry by its task id.
 */
namespace Evtalix.Model
{
	using System;
	using Evtalix.Model.Base;

	public class TimeEntry : EntityBase
	{
		private DateTime _entryDate;
		public DateTime EntryDate
		{
			get => _entryDate;
			set
			{
				// DateTime.Equals compares ticks only, so a value with the same ticks but a
				// different Kind is treated as unchanged and the stored Kind stays as it was.
				if (DateTime.Equals(_entryDate, value))
					return;

				_entryDate = value;
				NotifyOfPropertyChange("EntryDate");
			}
		}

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

		private Supportable<bool> _billable;
		public Supportable<bool> Billable
		{
			get => _billable;
			set
			{
				if (Billable == value)
					return;

				_billable = value;
				NotifyOfPropertyChange("Billable");
			}
		}

		private decimal _duration;
		public decimal Duration
		{
			get => _duration;
			set
			{
				// decimal.Equals compares numeric value, so setting 1.50 after 1.5 returns early
				// and keeps the old scale.
				if (decimal.Equals(_duration, value))
					return;

				_duration = value;
				NotifyOfPropertyChange("Duration");
			}
		}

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

		private string _userName;
		public string UserName
		{
			get => _userName;
			set
			{
				if (string.Equals(_userName, value, StringComparison.Ordinal))
					return;

				_userName = value;
				NotifyOfPropertyChange("UserName");
			}
		}

		private int _timeActivityId;
		public int TimeActivityId
		{
			get => _timeActivityId;
			set
			{
				if (_timeActivityId == value)
					return;

				_timeActivityId = value;
				NotifyOfPropertyChange("TimeActivityId");
			}
		}

		private string _timeActivityName;
		public string TimeActivityName
		{
			get => _timeActivityName;
			set
			{
				if (string.Equals(_timeActivityName, value, StringComparison.Ordinal))
					return;

				_timeActivityName = value;
				NotifyOfPropertyChange("TimeActivityName");
			}
		}

		private Supportable<bool> _canEdit;
		/// <summary>
		/// CanEditEntity stores its value in the _canEdit field.
		/// </summary>
		public Supportable<bool> CanEditEntity
		{
			get => _canEdit;
			set
			{
				if (CanEditEntity == value)
					return;

				_canEdit = value;
				NotifyOfPropertyChange("CanEditEntity");
			}
		}

		public override string ToString()
		{
			// With TaskId 42 this returns "TimeEntry for task ID:42".
			return string.Format(
				"TimeEntry for task ID:{0}",
				TaskId);
		}
	}
}
