namespace Evtalix.Framework.Settings
{
	/// <summary>
	/// Published after a save or reset, carrying the settings object before and after the change.
	/// </summary>
	public class SettingChanged<T> : ISettingChanged
	{
		public T OldValue { get; set; }
		public T NewValue { get; set; }

		/// <summary>
		/// The settings after the change (NewValue).
		/// </summary>
		public T UpdatedSetting => NewValue;

		/// <summary>
		/// Whether the change touched the named property: its value before and after differs.
		/// </summary>
		public bool CheckForSettings(string propertyName)
		{
			var property = typeof(T).GetProperty(propertyName);
			return !Equals(property.GetValue(OldValue), property.GetValue(NewValue));
		}
	}
}
