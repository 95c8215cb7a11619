/*
 * The display modes a progress bar can be put in.
 */
namespace Evtalix.Framework.Ui.Controls.ProgressBars
{
	public enum ProgressBarState
	{
		Normal,
		Indeterminate,
		Loading
	}
}
