// Stand-in for Caliburn.Micro 2.x: ViewLocator, which finds the view of a view model by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    public static class ViewLocator
    {
        /// <summary>The assemblies the bootstrapper selected.</summary>
        internal static readonly List<Assembly> Assemblies = new List<Assembly>();

        /// <summary>
        /// By default "App.ViewModels.ShellViewModel" finds "App.Views.ShellView", or with a
        /// context, "App.Views.Shell" + context; a missing view is shown as a text saying so.
        /// </summary>
        public static Func<Type, DependencyObject, object, UIElement> LocateForModelType = (modelType, displayLocation, context) =>
        {
            var name = Regex.Replace(modelType.FullName.Replace(".ViewModels.", ".Views."), "`[0-9].*$", "");
            name = name.Replace("ViewModel", context == null ? "View" : context.ToString());
            var viewType = Assemblies.Concat(new[] { modelType.Assembly }).Distinct()
                .Select(x => x.GetType(name)).FirstOrDefault(x => x != null);
            return viewType == null
                ? new TextBlock { Text = "Cannot find view for " + modelType + "." }
                : (UIElement)Activator.CreateInstance(viewType);
        };
    }
}
