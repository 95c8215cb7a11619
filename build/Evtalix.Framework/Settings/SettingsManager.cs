/*
 * Exposes three settings groups through lazily loaded properties, plus a static Current instance
 * that throws until it is assigned. Start, and every ISettingChanged message this class handles,
 * replaces the three Lazy wrappers. Each group is therefore reloaded from the provider on its next
 * access rather than at once. Start must run before the properties are read, since only Load
 * creates the Lazy fields.
 */
using Autofac;
using Caliburn.Micro;
using System;

namespace Evtalix.Framework.Settings
{
	public class SettingsManager : IHandle<ISettingChanged>, IStartable
	{
		private readonly ISettingsProvider _provider;
		private static SettingsManager _current;

		private Lazy<ConvertToSettings> _convertToSettings;
		private Lazy<StorageSettings> _storageSettings;
		private Lazy<TimeTrackingSettings> _timeTrackingSettings;

		public static SettingsManager Current
		{
			get
			{
				if(_current == null)
				{
					// Thrown, with no message, whenever Current is read before anything has
					// assigned it.
					throw new InvalidOperationException();
				}

				return _current;
			}
			set
			{
				_current = value;
			}
		}

		public ConvertToSettings ConvertToSettings { get { return _convertToSettings.Value; } }

		public StorageSettings StorageSettings{ get { return _storageSettings.Value; } }

		public event EventHandler<ActivationEventArgs> Activated;

		public TimeTrackingSettings TimeTrackingSettings{ get { return _timeTrackingSettings.Value; } }

		public bool IsActive { get; }

		public SettingsManager(ISettingsProvider provider)
		{
			_provider = provider;
		}

		private void Load()
		{
			// The default Lazy mode is thread-safe, so concurrent first reads load a group only
			// once.
			_convertToSettings = new Lazy<ConvertToSettings>(() => _provider.LoadSettings<ConvertToSettings>());
			_storageSettings = new Lazy<StorageSettings>(() => _provider.LoadSettings<StorageSettings>());
			_timeTrackingSettings = new Lazy<TimeTrackingSettings>(() => _provider.LoadSettings<TimeTrackingSettings>());
		}

		public void Handle(ISettingChanged message)
		{
			// Any settings change rebuilds all three wrappers, not only the one for the changed
			// type.
			Load();
		}

		public void Start()
		{
			Load();
		}
	}
}
