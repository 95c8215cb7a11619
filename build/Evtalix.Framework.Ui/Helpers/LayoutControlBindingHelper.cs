/*
 * Attached properties that fill a DevExpress LayoutGroup with one element per item of a bound
 * collection. Setting ItemsSource or ItemTemplate rebuilds the elements once both are present: the
 * template is loaded for each item, and the item becomes that element's DataContext.
 * ClearChildrens decides whether existing children are removed first. Changing ClearChildrens
 * alone triggers no rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.LayoutControl;

namespace Evtalix.Framework.Ui.Helpers
{
    public class LayoutControlBindingHelper : DependencyObject
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.RegisterAttached(
            "ItemsSource", typeof(IEnumerable), typeof(LayoutControlBindingHelper),
            new PropertyMetadata(OnItemsChanged));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.RegisterAttached(
            "ItemTemplate", typeof(DataTemplate), typeof(LayoutControlBindingHelper),
            new PropertyMetadata(OnItemsChanged));

        /// <summary>
        /// Its callback does nothing, so a new value applies only on the next change of ItemsSource
        /// or ItemTemplate.
        /// </summary>
        public static readonly DependencyProperty ClearChildrensProperty = DependencyProperty.RegisterAttached(
            "ClearChildrens", typeof(bool), typeof(LayoutControlBindingHelper),
            new PropertyMetadata(PropertyChangedCallback));

        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
           
        }

        public static IEnumerable GetItemsSource(DependencyObject obj)
        {
            return (IEnumerable)obj.GetValue(ItemsSourceProperty);
        }

        public static void SetItemsSource(DependencyObject obj, IEnumerable value)
        {
            obj.SetValue(ItemsSourceProperty, value);
        }

        public static DataTemplate GetItemTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(ItemTemplateProperty);
        }

        public static void SetItemTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(ItemTemplateProperty, value);
        }
        public static bool GetClearChildrens(DependencyObject obj)
        {
            return (bool)obj.GetValue(ClearChildrensProperty);
        }

        public static void SetClearChildrens(DependencyObject obj, bool value)
        {
            obj.SetValue(ClearChildrensProperty, value);
        }

        /// <summary>
        /// Runs on every change of either property. With ClearChildrens false, each run inserts a
        /// fresh set of elements ahead of the children already present.
        /// </summary>
        private static void OnItemsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var layoutGroup = o as LayoutGroup;
            if (layoutGroup == null)
                return;
            var items = GetItemsSource(layoutGroup);
            var itemsTemplate = GetItemTemplate(layoutGroup);
            if (layoutGroup == null || items == null || itemsTemplate == null)
                return;

            // The flag is read at this moment, so it must be set before the items or the template
            // for it to take effect.
            if (GetClearChildrens(o))
            {
                layoutGroup.Children.Clear();
            }

            // OfType drops null items. The list is reversed and each element inserted at index 0,
            // so the new elements end up first and in source order. For items A and B, B goes in
            // at 0, then A at 0, giving A, B, then any old children.
            List<object> collection = items.OfType<object>().ToList();
            collection.Reverse();
            foreach (object item in collection)
            {
                // The template's root must be a FrameworkElement, or this cast throws.
                var loadContent = (FrameworkElement)itemsTemplate.LoadContent();
                loadContent.DataContext = item;
                layoutGroup.Children.Insert(0, loadContent);
            }
        }
    }
}
