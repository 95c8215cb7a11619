/*
 * Converter that maps a grid column to the resource found under the key
 * FieldName_TargetTemplateName. Each lookup result is cached in a dictionary shared by all
 * instances. TargetTemplateName is a bindable property that notifies when its text changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;

namespace Evtalix.Framework.Ui.Helpers
{
    public class FieldNameToTemplateConverter : BindableBase, IValueConverter
    {
        /// <summary>
        /// Static, so entries last for the process. A result found from one column, even null, is
        /// returned for any later column with the same key.
        /// </summary>
        private static Dictionary<string, object> cache = new Dictionary<string, object>();

        private string targetTemplateName;

        public string TargetTemplateName
        {
            get { return targetTemplateName; }
            set
            {
                // Ordinal, case-sensitive comparison, so assigning the same text raises no
                // notification.
                if (string.Equals(targetTemplateName, value, StringComparison.Ordinal))
                    return;

                targetTemplateName = value;
                RaisePropertyChanged(() => TargetTemplateName);
                RaisePropertiesChanged(nameof(TargetTemplateName));
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var column = value as GridColumnBase;
            if (column == null || string.IsNullOrWhiteSpace(column.FieldName))
                return null;

            // For example, FieldName "Title" with TargetTemplateName "Cell" gives the key
            // "Title_Cell".
            var key = $"{column.FieldName}_{TargetTemplateName}";
            if (!cache.ContainsKey(key))
                cache.Add(key, column.TryFindResource(key));
            return cache[key];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
