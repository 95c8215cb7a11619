/*
 * Turns a double into a Thickness, either uniform or applied only to the sides named in a string
 * parameter, and turns a Thickness back into one side or the mean of all four. It does not derive
 * from MarkupExtension, so it has to be declared as a resource before use.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
	[ValueConversion(typeof(double), typeof(Thickness))]
	public sealed class DoubleToThicknessConverter : IValueConverter
	{
		public object Convert(object value,
												 Type targetType,
												 object parameter,
												 CultureInfo culture)
		{
			if (!(value is double))
				return DependencyProperty.UnsetValue;

			var param = parameter as string;
			if (param != null)
			{
				// The separator is exactly a comma followed by a space, and the names are
				// case-sensitive. For value 4 and parameter "Left, Right" the result is 4,0,4,0,
				// while "Left,Right" is a single unknown token and gives a uniform 4.
				var directions = param.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
				if (directions.Length > 0)
				{
					var thickness = new Thickness(0);
					bool okParam = false;

					foreach (string direction in directions)
					{
						switch (direction)
						{
							case "Left":
								thickness.Left = (double)value;
								okParam = true;
								break;
							case "Top":
								thickness.Top = (double)value;
								okParam = true;
								break;
							case "Right":
								thickness.Right = (double)value;
								okParam = true;
								break;
							case "Bottom":
								thickness.Bottom = (double)value;
								okParam = true;
								break;
							default:
								break;
						}
					}
					// If no token named a side, execution falls through to the uniform thickness.
					if (okParam)
						return thickness;
				}
			}
			return new Thickness((double)value);
		}

		public object ConvertBack(object value,
											   Type targetType,
											   object parameter,
											   CultureInfo culture)
		{
			if (!(value is Thickness))
				return DependencyProperty.UnsetValue;
			var thick = (Thickness)value;

			var param = parameter as string;
			if (param != null)
			{
				switch (param)
				{
					case "Left":
						return thick.Left;
					case "Top":
						return thick.Top;
					case "Right":
						return thick.Right;
					case "Bottom":
						return thick.Bottom;
					default:
						break;
				}
			}
			// Without a recognised side name, the average is used: 1,2,3,4 converts back to 2.5.
			return (thick.Left + thick.Top + thick.Bottom + thick.Right) / 4.0;
		}
	}
}
