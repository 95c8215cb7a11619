/*
 * Names the text formatting and insertion actions that an editor control can apply.
 */
namespace Evtalix.Framework.Ui.Controls
{
	public enum FormatCommands
	{
		Bold,
		Italic,
		Strikeout,
		Code,
		H1,
		H2,
		H3,
		BulletedList,
		NumberingList,
		IncreaseIndent,
		DecreaseIndent,
		PreformattedText,
		InsertPicture,
		InsertHyperlink,
	}
}
