/*
 * Maps a bool, or a boxed nullable bool, to one of three configurable Visibility values and maps
 * those values back to bool, with Invert swapping the sense in both directions. ProvideValue
 * returns the instance itself, so the converter can be written inline in XAML as a markup
 * extension as well as declared as a resource.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
	[ValueConversion(typeof(bool), typeof(Visibility))]
	public sealed class BooleanToVisibilityConverter : MarkupExtension, IValueConverter
	{
		/// <summary>
		/// Read once when the type is first initialised and shared by all instances, so every
		/// Convert call sees the same answer.
		/// </summary>
		private static readonly bool IsInDesignMode
			= DesignerProperties.GetIsInDesignMode(new DependencyObject());

		public Visibility TrueValue { get; set; }
		public Visibility FalseValue { get; set; }
		public Visibility NullValue { get; set; }
		public bool? BackDefaultValue { get; set; }
		/// <summary>
		/// Значение для DesignMode. если null, будет применяться FalseValue (TrueValue при Invert)
		/// </summary>
		public Visibility? DesignModeValue { get; set; }

		/// <summary>
		/// <see langword="true"/> для инвертирования значения.
		/// </summary>
		public bool Invert { get; set; }

		public BooleanToVisibilityConverter()
		{
			TrueValue = Visibility.Visible;
			FalseValue = Visibility.Collapsed;
			NullValue = Visibility.Collapsed;
			BackDefaultValue = false;
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
			{
				return NullValue;
			}
			// Null is handled first, so NullValue wins even in the designer; any non-null value
			// here skips the bool check entirely.
			if (IsInDesignMode)
			{
				return DesignModeValue ?? (Invert ? TrueValue : FalseValue);
			}
			var nbool = value as bool?;
			if (nbool.HasValue)
			{
				value = nbool.Value;
			}
			if (!(value is bool))
			{
				return null;
			}
			// Example: with Invert set and a true value, the result is FalseValue, which is
			// Collapsed by default.
			if (Invert)
			{
				value = !(bool)value;
			}
			return (bool)value ? TrueValue : FalseValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (Invert)
			{
				if (Equals(value, FalseValue))
					return true;
				if (Equals(value, TrueValue))
					return false;
			}
			else
			{
				if (Equals(value, TrueValue))
					return true;
				if (Equals(value, FalseValue))
					return false;
			}
			// Reached for any value that matches neither side, such as Hidden under the defaults;
			// the result may be null.
			return BackDefaultValue;
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}
	}
}
