// Stand-in for Caliburn.Micro 2.x: the View.Model attached property, which shows the view of a view model in a content control.
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    public static class View
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

        public static object GetModel(DependencyObject d) => d.GetValue(ModelProperty);

        /// <summary>Locates the view of the new model, binds the two and makes the view the control's content.</summary>
        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ContentControl control))
                return;

            if (e.NewValue == null)
            {
                control.Content = null;
                return;
            }

            var view = ViewLocator.LocateForModelType(e.NewValue.GetType(), d, null);
            ViewModelBinder.Bind(e.NewValue, view, null);
            control.Content = view;
        }
    }
}
