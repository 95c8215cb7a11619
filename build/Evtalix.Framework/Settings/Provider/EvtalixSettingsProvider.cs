/*
 * Wraps a SettingsProvider built over an ISettingsStorage and adds change notifications.
 * SaveSettings, UpdateSettings and Reset each read the stored value fresh before changing it, then
 * publish a SettingChanged<T> with old and new values on the event aggregator. UpdateSettings
 * reaches the aggregator through SaveSettings. The nested EvtalixSettingsProviderNet changes
 * metadata defaults for two settings types and turns a failing GetSettings into a reset to
 * defaults. While an updater runs, UpdateSettings logs each property change it makes at debug
 * level.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Evtalix.Framework.Licensing;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Framework.Settings.Provider
{
	public class EvtalixSettingsProvider : ISettingsProvider
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
		private readonly IEventAggregator _aggregator;
		private readonly IProductInfo _productInfo;
		internal class EvtalixSettingsProviderNet : SettingsProvider
		{
			private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
			private readonly IProductInfo _productInfo;

			public EvtalixSettingsProviderNet(ISettingsStorage settingsRepository, IProductInfo productInfo, string secretKey = null)
				: base(settingsRepository, secretKey)
			{
				_productInfo = productInfo;
			}

			public override System.Collections.Generic.IEnumerable<SettingDescriptor> ReadSettingMetadata(Type settingsType)
			{
				var ret = base.ReadSettingMetadata(settingsType).ToList();

				if (settingsType == typeof(ClientSettings))
				{
					// Select is lazy, so this lambda runs, and changes the descriptors in ret,
					// each time the result is enumerated.
					return ret.Select(x =>
					{
						if (x.Property.Is<ClientSettings>(s => s.EasyProjectsRoot))
						{
							// A non-empty DefaultServiceUrl replaces the attribute's default;
							// either way, the chosen string must be an absolute URI or new Uri
							// throws.
							var settingsDefault = _productInfo.DefaultServiceUrl;
							var propertyDefault = (string)x.DefaultValue;

							if (settingsDefault.IsNotNullOrEmpty())
							{
								propertyDefault = settingsDefault;
							}

							x.DefaultValue = new Uri(propertyDefault);
							
							return x;
						}
						return x;
					});
				}

				// Matched by type name rather than by type, so any type named AddinSettings gets a
				// 20-minute QuickSyncEvery default.
				if (settingsType.Name == "AddinSettings")
				{
					return ret.Select(x =>
					{
						if (x.Property.Name == "QuickSyncEvery")
						{
							x.DefaultValue = TimeSpan.FromMinutes(20);
							return x;
						}

						return x;
					});
				}

				return ret;
			}

			public override T GetSettings<T>(bool fresh = false)
			{
				try
				{
					return base.GetSettings<T>(fresh);
				}
				catch(Exception exc)
				{
					_logger.Error(exc, $"Error loading settings {typeof(T).Name}.");
				}

				// Reached only after an exception in base.GetSettings has been logged; the
				// defaults from ResetToDefaults are returned instead.
				return base.ResetToDefaults<T>();
			}
		}

		private SettingsProvider _settingsProvider;

		public EvtalixSettingsProvider
		(
			IEventAggregator aggregator,
			ISettingsStorage storage,
			IProductInfo productInfo
		)
		{
			_aggregator = aggregator;
			_productInfo = productInfo;

			_settingsProvider = new EvtalixSettingsProviderNet(storage, _productInfo);
		}

		public virtual T LoadSettings<T>([CallerMemberName] string caller = null) where T : new()
		{
			return _settingsProvider.GetSettings<T>();
		}

		public virtual void SaveSettings<T>(T settings, [CallerMemberName] string caller = null) where T : new()
		{
			// The current stored value is read before saving, so the published OldValue reflects
			// the settings as they were before this call.
			var oldValue = _settingsProvider.GetSettings<T>(true);

			_settingsProvider.SaveSettings(settings);

			_logger.Trace($"{typeof(T).Name} updated by {caller}.");
			// PublishOnCurrentThread runs the handlers synchronously, so subscribers such as
			// SettingsManager have reloaded before this method returns.
			_aggregator.PublishOnCurrentThread(new SettingChanged<T>{NewValue = settings, OldValue = oldValue});
		}

		public void UpdateSettings<T>(Action<T> updater, [CallerMemberName] string caller = null) where T : new()
		{
			var oldValue = _settingsProvider.GetSettings<T>(true);

			var notify = oldValue as INotifyPropertyChanged;

			if (notify != null)
			{
				// The same generic instantiation is removed after the update, so the handler is
				// only active while the updater runs.
				notify.PropertyChanged += PropertyChanged_PropertyChanged<T>;
			}

			// If the updater throws, the exception propagates and nothing is saved.
			updater(oldValue);

			if (notify != null)
			{
				notify.PropertyChanged -= PropertyChanged_PropertyChanged<T>;
			}

			SaveSettings(oldValue, caller);
		}

		private void PropertyChanged_PropertyChanged<T>(object sender, PropertyChangedEventArgs e)
		{
			// The ?. logs an empty value when PropertyName does not match a public property.
			_logger.Debug($"{typeof(T).Name}: {e.PropertyName} -> {sender.GetType().GetProperty(e.PropertyName)?.GetValue(sender)}");
		}

		public virtual void Reset<T>([CallerMemberName] string caller = null) where T : new()
		{
			var oldValue = _settingsProvider.GetSettings<T>(true);
			var newValue = _settingsProvider.ResetToDefaults<T>();

			_logger.Trace($"{typeof(T).Name} is reset by {caller}.");
			_aggregator.PublishOnCurrentThread(new SettingChanged<T>{NewValue = newValue, OldValue = oldValue});
		}
	}
}
