/*
 * Depth-first searches of the WPF visual tree using VisualTreeHelper: one collects every
 * descendant of a given type and the other returns the first match. Both see only the visual tree,
 * so an element whose template has not been applied yet shows them no children.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evtalix.Framework.Ui.Helpers
{
    public static class VisualTreeExtensions
    {
        public static List<T> GetVisualChildCollection<T>(this UIElement parent) where T : Visual
        {
            if (parent == null)
            {
                throw new System.ArgumentNullException("parent", "[NullGuard] parent is null.");
            }
            var visualCollection = new List<T>();
            // The private recursive overload fills the list in place; an element with no matching
            // descendants yields an empty list, not null.
            GetVisualChildCollection<T>(parent, visualCollection);
            if (visualCollection == null)
            {
                throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Collections.Generic.List`1<T> Evtalix.Framework.Ui.Helpers.VisualTreeExtensions::GetVisualChildCollection(System.Windows.UIElement)' is null.");
            }
            return visualCollection;
        }

        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
        {
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // A matching child is added and its own subtree is not searched, so a T nested
                // inside another T is skipped. For example, collecting Borders from a Grid finds
                // an outer Border but not a Border inside it.
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                else if (child != null)
                {
                    GetVisualChildCollection<T>(child, visualCollection);
                }
            }
        }

        public static T FindVisualChild<T>(this DependencyObject obj) where T : DependencyObject
        {
            if (obj == null)
            {
                throw new System.ArgumentNullException("obj", "[NullGuard] obj is null.");
            }
            // Pre-order search in child-index order: each child is tested before its subtree, and
            // the first hit at any depth ends the search.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                {
                    T t = (T)child;
                    if (t == null)
                    {
                        throw new System.InvalidOperationException("[NullGuard] Return value of method 'T Evtalix.Framework.Ui.Helpers.VisualTreeExtensions::FindVisualChild(System.Windows.DependencyObject)' is null.");
                    }
                    return t;
                }
                else
                {
                    var childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                    {
                        T t = childOfChild;
                        if (childOfChild == null)
                        {
                            throw new System.InvalidOperationException("[NullGuard] Return value of method 'T Evtalix.Framework.Ui.Helpers.VisualTreeExtensions::FindVisualChild(System.Windows.DependencyObject)' is null.");
                        }
                        return t;
                    }
                }
            }
            // If nothing below obj matches, the result is default(T), which is null for these
            // reference types.
            return default(T);
        }
    }
}
