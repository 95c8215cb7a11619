/*
 * Holds a version's description, optional due date and open flag on top of the base entity. Each
 * setter returns early when the value is unchanged, and otherwise stores it and raises a
 * property-change notification.
 */
using System;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
	public class ItemVersion : EntityBase
	{
		#region Fields

		private string description;

		private DateTime? dueDate;

		private bool isOpen;

		#endregion Fields

		#region Properties

		public string Description
		{
			get { return description; }
			set
			{
				if (string.Equals(description, value)) return;
				description = value;
				NotifyOfPropertyChange();
			}
		}

		public DateTime? DueDate
		{
			get { return dueDate; }
			set
			{
				// The two-argument object Equals compares the boxed nullable values, so setting
				// null over null, or the same date again, raises no notification.
				if (Equals(DueDate, value)) return;
				dueDate = value;
				NotifyOfPropertyChange();
			}
		}

		public bool IsOpen
		{
			get { return isOpen; }
			set
			{
				if (isOpen == value) return;
				isOpen = value;
				NotifyOfPropertyChange();
			}
		}

		#endregion Properties
	}
}
