// Stand-in for DevExpress WPF editors and layout control: the edit settings a bar edit item is given make plain WPF
// editors bound to its value; layout groups are stack panels.
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Editors.Settings
{
    public abstract class BaseEditSettings : DependencyObject
    {
        internal abstract FrameworkElement CreateEditor(BarEditItem item);

        internal static FrameworkElement Bind(FrameworkElement editor, DependencyProperty property, BarEditItem item,
            BindingMode mode = BindingMode.TwoWay, IValueConverter converter = null)
        {
            editor.SetBinding(property, new Binding(nameof(BarEditItem.EditValue)) { Source = item, Mode = mode, Converter = converter });
            return editor;
        }
    }

    public class FontEditSettings : BaseEditSettings
    {
        internal override FrameworkElement CreateEditor(BarEditItem item)
            => Bind(new ComboBox { ItemsSource = Fonts.SystemFontFamilies.OrderBy(f => f.Source) }, Selector.SelectedItemProperty, item);
    }

    public class ProgressBarEditSettings : BaseEditSettings
    {
        public bool IsIndeterminate { get; set; }

        internal override FrameworkElement CreateEditor(BarEditItem item)
            => Bind(new ProgressBar { IsIndeterminate = IsIndeterminate, MinHeight = 16 }, RangeBase.ValueProperty, item, BindingMode.OneWay);
    }

    /// <summary>A number box: values below MinValue are raised to it, and rounded unless IsFloatValue.</summary>
    public class SpinEditSettings : BaseEditSettings, IValueConverter
    {
        public bool IsFloatValue { get; set; } = true;

        public decimal? MinValue { get; set; }

        internal override FrameworkElement CreateEditor(BarEditItem item) => Bind(new TextBox(), TextBox.TextProperty, item, converter: this);

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!decimal.TryParse(value as string, NumberStyles.Number, culture, out var number)) return Binding.DoNothing;
            if (!IsFloatValue) number = Math.Round(number);
            if (number < MinValue) number = MinValue.Value;
            return IsFloatValue ? (object)number : (int)number;
        }
    }
}

namespace DevExpress.Xpf.LayoutControl
{
    /// <summary>Lays its children out in a row unless Orientation says otherwise.</summary>
    public class LayoutGroup : StackPanel
    {
        public LayoutGroup() => Orientation = Orientation.Horizontal;
    }

    public class LayoutControl : LayoutGroup { }
}
