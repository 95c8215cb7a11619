/*
 * Adds current-user membership and an id-to-name user map to the base entity, and defines group
 * equality by Id alone.
 */
using System;
using System.Collections.Generic;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
	public class UserGroup : EntityBase, IEquatable<UserGroup>
	{
		#region Fields

		private bool isCurrentUserMember;

		private IDictionary<int, string> users;

		#endregion Fields

		#region Properties

		public bool IsCurrentUserMember
		{
			get { return isCurrentUserMember; }
			set
			{
				if (isCurrentUserMember == value) return;
				isCurrentUserMember = value;
				NotifyOfPropertyChange();
			}
		}

		public IDictionary<int, string> Users
		{
			get { return users; }
			set
			{
				// Reference comparison: replacing the map with an equal-content copy still
				// notifies, while editing the existing map in place does not.
				if (Equals(Users, value)) return;
				users = value;
				NotifyOfPropertyChange();
			}
		}

		#endregion Properties

		#region IEquatable Members

		/// <summary>
		/// Two groups with the same Id count as equal even when their user maps or membership flags
		/// differ; a null argument gives false.
		/// </summary>
		public bool Equals(UserGroup other)
		{
			if (other == null) return false;
			return Id.Equals(other.Id);
		}

		#endregion IEquatable Members
	}
}
