/*
 * Identifies one of two UI colour themes, dark or light.
 */
namespace Evtalix.Framework.Ui.Themes
{
	public enum ThemeType
	{
		Dark,
		Light,
	}
}
