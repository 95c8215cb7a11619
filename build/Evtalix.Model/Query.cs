/*
 * Adds a public flag and an owning project id to the base entity, with change notification on each
 * real change.
 */
using Evtalix.Model.Base;

namespace Evtalix.Model
{
	public class Query : EntityBase
	{
		#region Fields

		private bool isPublic;

		private int projectId;

		#endregion Fields

		#region Properties

		public bool IsPublic
		{
			get { return isPublic; }
			set
			{
				if (isPublic == value) return;
				isPublic = value;
				NotifyOfPropertyChange();
			}
		}

		public int ProjectId
		{
			get { return projectId; }
			set
			{
				// Zero is the default, so assigning 0 to a fresh instance raises nothing.
				if (projectId == value) return;
				projectId = value;
				NotifyOfPropertyChange();
			}
		}

		#endregion Properties
	}
}
