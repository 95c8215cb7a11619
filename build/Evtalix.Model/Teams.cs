/*
 * Overrides the base Id and Name with local backing fields and adds a list of user ids, notifying
 * only when a value changes.
 */
using System.Collections.Generic;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
	public class Teams : EntityBase
	{
		#region Fields

		private string id;

		private string name;

		private List<int> users;

		#endregion Fields

		#region Properties

		public override string Id
		{
			get { return id; }
			set
			{
				if (string.Equals(id, value)) return;
				id = value;
				NotifyOfPropertyChange();
			}
		}

		public override string Name
		{
			get { return name; }
			set
			{
				if (string.Equals(name, value)) return;
				name = value;
				NotifyOfPropertyChange();
			}
		}

		public List<int> Users
		{
			get { return users; }
			set
			{
				// List does not override Equals, so this compares references: a new list with
				// identical contents notifies, while adding to the current list does not.
				if (Equals(Users, value)) return;
				users = value;
				NotifyOfPropertyChange();
			}
		}

		#endregion Properties
	}
}
