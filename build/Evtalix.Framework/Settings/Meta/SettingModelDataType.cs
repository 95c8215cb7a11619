/*
 * Kinds of input control a setting is edited through.
 */
namespace Evtalix.Framework.Settings.Meta
{
    public enum SettingModelDataType
    {
        Checkbox,
        Number,
        Textbox,
        Combobox,
        CustomEmailTag
    }
}
