namespace Evtalix.Framework.Settings
{
    /// <summary>
    /// Any settings change, whatever its settings type; SettingChanged&lt;T&gt; carries the values.
    /// </summary>
    public interface ISettingChanged
    {
    }
}
