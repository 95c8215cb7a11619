using System;
using System.Runtime.CompilerServices;

namespace Evtalix.Framework.Settings.Provider
{
	public class EvtalixTypedSettingsProvider<T> : ISettingsProvider<T> where T : new()
	{
		private readonly ISettingsProvider _settingsProvider;

		public EvtalixTypedSettingsProvider(ISettingsProvider settingsProvider)
		{
			_settingsProvider = settingsProvider;
		}

		/// <summary>
		/// The caller name is passed through explicitly, so the provider's logs name the original
		/// caller, not Get.
		/// </summary>
		public T Get([CallerMemberName] string caller = null)
		{
			return _settingsProvider.LoadSettings<T>(caller);
		}

		public void UpdateSettings(Action<T> updater, [CallerMemberName] string caller = null)
		{
			// Forwards with T fixed by this class; the provider publishes the change notification
			// through SaveSettings.
			_settingsProvider.UpdateSettings(updater, caller);
		}
	}
}
