// Stand-in for Caliburn.Micro 2.x: ViewModelBinder and BindingScope, which bind a view model to its view.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Caliburn.Micro
{
    public static class ViewModelBinder
    {
        /// <summary>The stand-in binds actions only; property conventions, which the project turns off, are not made.</summary>
        public static bool ApplyConventionsByDefault = true;

        /// <summary>
        /// Attaches each public method of the view model to the named element of the same name,
        /// and returns the elements left unbound.
        /// </summary>
        public static Func<IEnumerable<FrameworkElement>, Type, IEnumerable<FrameworkElement>> BindActions = (namedElements, viewModelType) =>
        {
            var elements = namedElements.ToList();
            foreach (var method in viewModelType.GetMethods())
            {
                var element = BindingScope.FindName(elements, method.Name);
                if (element == null) continue;
                elements.Remove(element);
                var parameters = method.GetParameters();
                Message.SetAttach(element, parameters.Length == 0
                    ? method.Name
                    : method.Name + "(" + string.Join(",", parameters.Select(x => x.Name)) + ")");
            }

            return elements;
        };

        /// <summary>Makes the model the view's data context, binds its actions and attaches the view to the screen.</summary>
        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            if (view is FrameworkElement element)
                element.DataContext = viewModel;
            BindActions(BindingScope.GetNamedElements(view), viewModel.GetType());
            (viewModel as Screen)?.AttachView(view);
        }
    }

    public static class BindingScope
    {
        public static FrameworkElement FindName(IEnumerable<FrameworkElement> elementsToSearch, string name) =>
            elementsToSearch.FirstOrDefault(x => x.Name == name);

        /// <summary>The named elements of a view, not looking into the views nested in it.</summary>
        internal static List<FrameworkElement> GetNamedElements(DependencyObject root)
        {
            var found = new List<FrameworkElement>();
            var queue = new Queue<DependencyObject>(new[] { root });
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (current is FrameworkElement element && !string.IsNullOrEmpty(element.Name))
                    found.Add(element);
                if (current != root && (current is System.Windows.Controls.UserControl || current is Window))
                    continue;
                foreach (var child in LogicalTreeHelper.GetChildren(current).OfType<DependencyObject>())
                    queue.Enqueue(child);
            }

            return found;
        }
    }
}
