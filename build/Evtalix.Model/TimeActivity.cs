/*
 * Adds a default-choice flag to the base entity and notifies only when it flips.
 */
using Evtalix.Model.Base;

namespace Evtalix.Model
{
	public class TimeActivity : EntityBase
	{
		#region Fields

		private bool isDefault;

		#endregion Fields

		#region Properties

		public bool IsDefault
		{
			get { return isDefault; }
			set
			{
				if (isDefault == value) return;
				isDefault = value;
				NotifyOfPropertyChange();
			}
		}

		#endregion Properties
	}
}
