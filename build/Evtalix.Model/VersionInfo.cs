/*
 * Pairs a System.Version with a separate revision number and renders itself as the version text.
 */
using System;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
	public class VersionInfo : EntityBase
	{
		#region Fields

		private Version version;

		private int revision;

		#endregion Fields

		#region Properties

		public Version Version
		{
			get { return version; }
			set
			{
				// System.Version overloads ==, so assigning a different instance with the same
				// numbers raises no notification.
				if (version == value) return;
				version = value;
				NotifyOfPropertyChange();
			}
		}

		public int Revision
		{
			get { return revision; }
			set
			{
				if (revision == value) return;
				revision = value;
				NotifyOfPropertyChange();
			}
		}

		#endregion Properties

		#region Methods

		public override string ToString()
		{
			// Revision is not part of the text: Version 2.1.0 with Revision 45 yields "2.1.0".
			return Version.ToString();
		}

		#endregion Methods
	}
}
