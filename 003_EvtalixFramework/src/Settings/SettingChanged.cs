namespace Evtalix.Framework.Settings
{
	/// <summary>
	/// Published after a save or reset, carrying the settings object before and after the change.
	/// </summary>
	public class SettingChanged<T> : ISettingChanged
	{
		public T OldValue { get; set; }
		public T NewValue { get; set; }
	}
}
