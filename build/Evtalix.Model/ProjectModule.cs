/*
 * Adds a module identifier and a code name to the base entity; both setters notify only on an
 * actual change.
 */
using System.Diagnostics;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
	/// <summary>
	/// The debugger shows entries as "#" plus ModuleId, a colon, then Name.
	/// </summary>
	[DebuggerDisplay("#{ModuleId}:{Name}")]
	public class ProjectModule : EntityBase
	{
		#region Fields

		private string moduleId;

		private string codeName;

		#endregion Fields

		#region Properties

		public string ModuleId
		{
			get { return moduleId; }
			set
			{
				// string.Equals compares ordinally and treats two nulls as equal, so null over
				// null does not notify.
				if (string.Equals(moduleId, value)) return;
				moduleId = value;
				NotifyOfPropertyChange();
			}
		}

		public string CodeName
		{
			get { return codeName; }
			set
			{
				if (string.Equals(codeName, value)) return;
				codeName = value;
				NotifyOfPropertyChange();
			}
		}

		#endregion Properties
	}
}
