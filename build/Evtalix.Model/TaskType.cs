/*
 * Extends the base entity with the id and name of a task type's default status, each setter
 * notifying only when the value changes; the name is compared ordinally and case-sensitively.
 */
namespace Evtalix.Model
{
	using System;

	public class TaskType : Model.Base.EntityBase
	{
		private int _defaultStatusId;
		public int DefaultStatusId
		{
			get => _defaultStatusId;
			set
			{
				if (_defaultStatusId == value)
					return;

				_defaultStatusId = value;
				NotifyOfPropertyChange("DefaultStatusId");
			}
		}

		private string _defaultStatusName;
		public string DefaultStatusName
		{
			get => _defaultStatusName;
			set
			{
				if (string.Equals(_defaultStatusName, value, StringComparison.Ordinal))
					return;

				_defaultStatusName = value;
				NotifyOfPropertyChange("DefaultStatusName");
			}
		}
	}
}
