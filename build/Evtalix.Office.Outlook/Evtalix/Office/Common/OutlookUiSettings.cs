/*
 * Holds the persisted UI flags for a solution module. Installed defaults to false. Enabled and
 * Visible default to true through both the attribute and the initializer.
 */
using System.ComponentModel;
using Evtalix.Framework;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;

namespace Evtalix.Office.Common
{
	public class OutlookUiSettings : NotifyObjectBase
	{
		[DefaultValue(false)]
		public bool SolutionModule_Installed { get; set; }

		/// <summary>
		/// Has no default attribute, so it starts at 0.
		/// </summary>
		public int SolutionModule_Position { get; set; }

		[DefaultValue(true)]
		public bool SolutionModule_Enabled { get; set; } = true;

		[DefaultValue(true)]
		public bool SolutionModule_Visible { get; set; } = true;
	}
}
