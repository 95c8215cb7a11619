/*
 * Reads and writes one named Outlook user property with conversion between T and the property's
 * Outlook type, and releases its COM object when disposed. The getter, setter and Dispose share
 * the cached _property, which is looked up lazily and set back to null after release, so a later
 * access looks it up again. The setter deletes and re-adds the property when its stored type
 * differs from the configured one, then converts the value to fit that type. The name passes
 * through EncodePropertyName once, and that same string is used for lookups, creation and matching
 * change notifications.
 */
using System;
using System.Runtime.InteropServices;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Microsoft.Office.Interop.Outlook;
using NLog;
using NLog.Fluent;

namespace Evtalix.Office.Outlook
{
    public class UserPropertyWrapper<T> : IDisposable
    {
        /// <summary>
        /// The logger name carries T's short type name, for example
        /// UserPropertyWrapper&lt;Decimal&gt; when T is decimal.
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetLogger($"UserPropertyWrapper<{typeof(T).Name}>");

        private readonly UserProperties _userProperties;
        private readonly string _name;
        private readonly OlUserPropertyType _type;
        /// <summary>
        /// These two flags are read only when the setter creates the property through GetOlFormat,
        /// so changing them afterwards does not alter an existing property's format.
        /// </summary>
        public bool DoNotFormatIntegerType;
        public bool UseShortDate;
        private readonly bool _addToFolder;
        /// <summary>
        /// This stays null until a Find or Add succeeds; a failed lookup is not cached, so each
        /// later read repeats Find.
        /// </summary>
        private UserProperty _property;

        public UserPropertyWrapper(UserProperties userProperties, string name, OlUserPropertyType type, bool addToFolder)
        {
            _userProperties = userProperties;
            _name = name.EncodePropertyName();
            _type = type;
            _addToFolder = addToFolder;
        }

        public UserPropertyWrapper(ReactiveItemAdapter adapter, UserProperties userProperties, string name, Action raiseAction, OlUserPropertyType type, bool isVisible = true)
        {
            _userProperties = userProperties;
            _name = name.EncodePropertyName();
            _type = type;
            // A visible field is added to the folder's fields, where views can show it as a column.
            _addToFolder = isVisible;
            // The handler is attached only while the adapter reports notifying, and it fires only
            // when the event carries the encoded name.
            if (adapter.IsNotifying)
            {
                adapter.PropertyChanged += (o, args) => {
                    if (args.PropertyName == _name)
                    {
                        raiseAction();
                    }
                };
            }
        }

        public T Value
        {
            get
            {
                if (_property == null)
                    _property = _userProperties.Find(_name, true);
                if (_property == null)
                    return default(T);

                var value = _property.Value;
                // Null and blank strings read as default(T), so "  " read as int gives 0.
                if (value == null || value is string && string.IsNullOrWhiteSpace(value))
                    return default(T);


                if (value is string && typeof(T) == typeof(decimal))
                    return (T) (object) Convert.ToDecimal((string) value);
                // For int? a string such as "42" converts to 42 and is boxed as int? before the
                // cast to T.
                if (value is string && (typeof(T) == typeof(int) || typeof(T) == typeof(int?)))
                    return Nullable.GetUnderlyingType(typeof(T)) != null ? (T) (object) (string.IsNullOrEmpty((string)value) ? (int?) null : Convert.ToInt32((string) value)) : (T) (object) Convert.ToInt32((string) value);
                if (value is int && typeof(T) == typeof(string))
                    return (T) (object) Convert.ToString((int) value);
                if (value is decimal && typeof(T) == typeof(string))
                    return (T) (object) Convert.ToString((decimal) value);

                // Any other pairing is cast directly, and an incompatible stored type throws
                // InvalidCastException from the getter.
                return (T) value;
            }
            set
            {
                try
                {
                    if (_property == null)
                        _property = _userProperties.Find(_name, true);

                    // A stored type that differs from _type is dropped and recreated below; a
                    // failed delete is only logged, and Add still runs.
                    if (_property != null && _property.Type != _type)
                    {
                        try
                        {
                            _logger.Warn($"User property'{_name}' has differenty property type.");
                            _property.Delete();
                        }
                        catch (Exception e)
                        {
                            _logger.Warn(e, $"Error deleting user property '{_name}'");
                        }
                        _property = null;
                    }
                    if (_property == null)
                    {
                        var format = _type.GetOlFormat(DoNotFormatIntegerType, UseShortDate);
                        _property = _userProperties.Add(_name, _type, _addToFolder, format);
                    }

                    // A value equal to default(T), such as 0 or false, is written as is and skips
                    // every conversion below.
                    if (value == null || value.Equals(default(T)))
                        _property.Value = default(T);
                    else if (_type == OlUserPropertyType.olText && value is decimal)
                    {
                        decimal newValue = (decimal) (object) value;
                        // -1 clears a text field, and other values keep at most one decimal place,
                        // so 3.00m becomes "3" and 2.5m stays "2.5".
                        _property.Value = newValue == -1 ? "" : newValue.ToString("0.#");
                    }
                    else if (_type == OlUserPropertyType.olText && !(value is string))
                        _property.Value = value.ToString();
                    else if (_type == OlUserPropertyType.olNumber && !(value is decimal))
                        _property.Value = Convert.ToDecimal(value);
                    else if (_type == OlUserPropertyType.olInteger && !(value is int))
                    {
                        // For a nullable T the value is converted with Convert.ToInt32 before it
                        // is assigned.
                        if (Nullable.GetUnderlyingType(typeof(T)) != null)
                            _property.Value = value != null ? Convert.ToInt32(value) : Type.Missing;
                        else
                            _property.Value = Convert.ToInt32(value);
                    }                       
                    else
                        _property.Value = value;
                }
                catch (COMException comException)
                {
                    // Only COM errors are caught and logged here, so the caller gets no signal;
                    // conversion errors such as FormatException still propagate.
                    _logger.Warn(comException, $"An exception has been occurred while updating field '{_name}'.");
                }
            }
        }

        public void Dispose()
        {
            if (_property != null)
            {
                // Releasing the COM reference and clearing the field makes the next Value access
                // run Find again.
                if (Marshal.IsComObject(_property)) Marshal.ReleaseComObject(_property);
                _property = null;
            }
        }

    }
}
