using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace Evtalix.Framework.Settings.Provider
{
    /// <summary>
    /// Reads and writes settings objects as flat string pairs in an ISettingsStorage, one storage
    /// key per settings type (its name). Properties without a stored value get their default, else keep
    /// the value the settings class gives them;
    /// [ProtectedString] values are stored encrypted.
    /// </summary>
    public class SettingsProvider
    {
        private readonly ISettingsStorage _settingsRepository;
        private readonly string _secretKey;
        private readonly ConcurrentDictionary<Type, object> _cache = new ConcurrentDictionary<Type, object>();

        public SettingsProvider(ISettingsStorage settingsRepository, string secretKey = null)
        {
            _settingsRepository = settingsRepository;
            _secretKey = secretKey;
        }

        /// <summary>Every public property that can be read and written is a setting.</summary>
        public virtual IEnumerable<SettingDescriptor> ReadSettingMetadata(Type settingsType)
        {
            return settingsType.GetProperties()
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null)
                .Select(p => new SettingDescriptor(p));
        }

        /// <summary>Returns the cached settings, or reads them again from storage when fresh is set.</summary>
        public virtual T GetSettings<T>(bool fresh = false) where T : new()
        {
            if (!fresh && _cache.TryGetValue(typeof(T), out var cached))
            {
                return (T)cached;
            }

            var stored = _settingsRepository.Load(typeof(T).Name) ?? new Dictionary<string, string>();
            var settings = new T();

            foreach (var setting in ReadSettingMetadata(typeof(T)))
            {
                var value = stored.TryGetValue(setting.Key, out var text)
                    ? ConvertFromStore(setting, text)
                    : ConvertDefault(setting, settings);
                setting.Property.SetValue(settings, value, null);
            }

            // A fresh read leaves the cached object in place: a caller that loads meanwhile gets the
            // object being saved, not a copy the save misses.
            return fresh ? settings : (T)_cache.GetOrAdd(typeof(T), settings);
        }

        public virtual void SaveSettings<T>(T settings) where T : new()
        {
            var values = new Dictionary<string, string>();

            foreach (var setting in ReadSettingMetadata(typeof(T)))
            {
                var text = ConvertToStore(setting, setting.Property.GetValue(settings, null));
                if (text != null)
                {
                    values[setting.Key] = text;
                }
            }

            _settingsRepository.Save(typeof(T).Name, values);
            _cache[typeof(T)] = settings;
        }

        /// <summary>Stores and returns a settings object holding only defaults.</summary>
        public virtual T ResetToDefaults<T>() where T : new()
        {
            var settings = new T();

            foreach (var setting in ReadSettingMetadata(typeof(T)))
            {
                setting.Property.SetValue(settings, ConvertDefault(setting, settings), null);
            }

            SaveSettings(settings);
            return settings;
        }

        private string Entropy(SettingDescriptor setting) => _secretKey ?? setting.Key;

        private string ConvertToStore(SettingDescriptor setting, object value)
        {
            if (value == null)
            {
                return null;
            }

            if (setting.IsProtected)
            {
                return ProtectedDataUtils.Encrypt((string)value, Entropy(setting));
            }

            return value as string ?? JsonConvert.SerializeObject(value);
        }

        private object ConvertFromStore(SettingDescriptor setting, string text)
        {
            var type = setting.Property.PropertyType;

            if (setting.IsProtected)
            {
                return ProtectedDataUtils.Decrypt(text, Entropy(setting));
            }

            if (type == typeof(string))
            {
                return text;
            }

            try
            {
                return JsonConvert.DeserializeObject(text, type);
            }
            catch (JsonException)
            {
                return ConvertValue(text, type);
            }
        }

        private static object ConvertDefault(SettingDescriptor setting, object settings)
        {
            var type = setting.Property.PropertyType;
            var value = setting.DefaultValue;

            if (value == null)
            {
                return setting.Property.GetValue(settings, null);
            }

            return ConvertValue(value, type);
        }

        private static object ConvertValue(object value, Type type)
        {
            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            var target = Nullable.GetUnderlyingType(type) ?? type;

            if (target.IsEnum)
            {
                return value is string name ? Enum.Parse(target, name) : Enum.ToObject(target, value);
            }

            if (value is string text)
            {
                return TypeDescriptor.GetConverter(target).ConvertFromInvariantString(text);
            }

            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
