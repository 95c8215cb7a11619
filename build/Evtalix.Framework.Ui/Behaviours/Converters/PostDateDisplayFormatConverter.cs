/*
 * Turns a DateTime into display text whose format depends on how recent the date is compared with
 * the local today, and each format can be set from XAML.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
	[ValueConversion(typeof(DateTime), typeof(string))]
	public class PostDateDisplayFormatConverter : MarkupExtension, IValueConverter
	{
		public string TodayFormat { get; set; }

		public string YesterdayFormat { get; set; }

		public string AnyDayFormat { get; set; }

		public string AnyDayInCurrentYearFormat { get; set; }

		/// <summary>
		/// Each default is a composite format string whose only argument is the date.
		/// </summary>
		public PostDateDisplayFormatConverter() {
			this.TodayFormat = "{0:t}";
			this.YesterdayFormat = "Yesterday {0:t}";
			this.AnyDayFormat = "{0:g}";
			this.AnyDayInCurrentYearFormat = "{0:MMM dd}, {0:t}";
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if( value == null ) {
				return null;
			}
			if( value is DateTime ) {
				var date = (DateTime)value;
				// Checks run from most to least recent, so a date today never reaches
				// YesterdayFormat, and any other date in this year, including a future one, uses
				// AnyDayInCurrentYearFormat.
				if( date.Date == DateTime.Today ) {
					return string.Format(this.TodayFormat, date);
				}
				if( date.Date == DateTime.Today.AddDays(-1) ) {
					return string.Format(this.YesterdayFormat, date);
				}
				if( date.Year == DateTime.Today.Year ) {
					return string.Format(this.AnyDayInCurrentYearFormat, date);
				}
				return string.Format(this.AnyDayFormat, date);
			}
			// A value that is not a DateTime gives an empty string, while null gives null.
			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return null;
		}

		/// <summary>
		/// Returning itself lets the converter be written inline in XAML as a markup extension.
		/// </summary>
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
	}
}
