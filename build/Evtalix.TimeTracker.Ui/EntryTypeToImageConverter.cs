/*
 * Maps an EntryType value to an icon URI from IconLibrary for WPF bindings. Because ProvideValue
 * returns the converter itself, XAML can use it inline as a markup extension without declaring a
 * resource.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Evtalix.TimeTracker.Ui.Model;
using Evtalix.Resrces;

namespace Evtalix.TimeTracker.Ui
{
    public class EntryTypeToImageConverter : MarkupExtension, IValueConverter
    {
        public EntryTypeToImageConverter()
        {

        }
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // The exact type comparison means only a boxed EntryType passes; null or any other
            // type yields null, so the bound image stays empty instead of throwing.
            if ((value == null) || (value.GetType() != typeof (EntryType)))
            {
                return null;
            }

            switch ((EntryType)value)
            {
                case EntryType.MailItem:
                    return IconLibrary.Mail_Uri;
                case EntryType.TaskItem:
                    return IconLibrary.Task_Uri;
                // Activity entries reuse the task icon, so the two types look the same in the UI.
                case EntryType.Activity:
                    return IconLibrary.Task_Uri;
                case EntryType.Appointment:
                    return IconLibrary.Scheduler_Uri;
                default:
                    // Any EntryType value outside the four cases above throws, so a new enum
                    // member needs its own case here.
                    throw new ArgumentOutOfRangeException("value");
            }

        }

        /// <summary>
        /// Conversion back is never attempted; the binding always receives null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, 
            object parameter,
            CultureInfo culture)
        { 
            return null;
        }


        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

}
