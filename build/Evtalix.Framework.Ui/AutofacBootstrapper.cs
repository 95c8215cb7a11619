/*
 * Connects Caliburn.Micro's service location and view lookup to an Autofac container. The
 * constructor that takes a container stores it and replaces ViewLocator.LocateForModelType, so
 * each view lookup becomes a resolution of a Lazy<UIElement> registered under a derived name.
 * GetInstance, GetAllInstances and BuildUp pass Caliburn's requests straight to the same
 * container.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;

using Autofac;

using Caliburn.Micro;

namespace Evtalix.Framework.Ui
{
    public class AutofacBootstrapper : CommonBootstrapper
    {
        protected IComponentContext Container { get; set; }

        public AutofacBootstrapper(bool useApplication = true)
            : base(useApplication)
        { }

        public AutofacBootstrapper(IComponentContext container, bool useApplication = true)
            : base(useApplication)
        {
            this.Container = container;            
            
            // This is a global static hook, so it affects every later view lookup in the process,
            // not just this bootstrapper.
            ViewLocator.LocateForModelType = this.LocateForModelType;
        }

        UIElement LocateForModelType(Type type, DependencyObject dependencyObject, object context)
        {
            // Taking Value here creates the view; LocateLazyForModelType itself only resolves the
            // lazy wrapper.
            return this.LocateLazyForModelType(type, dependencyObject, context).Value;
        }

        internal Lazy<UIElement> LocateLazyForModelType(Type type, DependencyObject dependencyObject, object context)
        {            
            // Maps the namespace segment, e.g. "App.ViewModels.ShellViewModel" becomes
            // "App.Views.ShellViewModel".
            string viewTypeName = type.FullName.Replace(".ViewModels.", ".Views.");
            // Cuts everything from a backtick followed by a digit to the end, so a generic name
            // like "ItemViewModel`1[[...]]" becomes "ItemViewModel".
            viewTypeName = Regex.Replace(viewTypeName, "`[0-9].*$", "");            

            // try named
            if (!string.IsNullOrEmpty(context != null ? context.ToString() : null))
            {
                // With context "Edit", "App.Views.ShellViewModel" is tried as
                // "App.Views.Shell.Edit", then as "App.Views.ShellEdit".
                var named = Container.ResolveOptionalNamed<Lazy<UIElement>>(viewTypeName.Replace("ViewModel", "." + context));
                if (named == null)
                {
                    // A context with neither name falls through to the View or Window lookup.
                    named = Container.ResolveOptionalNamed<Lazy<UIElement>>(viewTypeName.Replace("ViewModel", context.ToString()));                
                }
                if(named != null)
                {
                    return named;
                }
            }

            string modelTypeName = viewTypeName;

            // try View
            viewTypeName = modelTypeName.Replace("ViewModel", "View");
            // "App.Views.ShellViewModel" becomes "App.Views.ShellView"; the optional resolve
            // returns null rather than throwing, so a miss falls through.
            var viewService = Container.ResolveOptionalNamed<Lazy<UIElement>>(viewTypeName);
            if (viewService != null)
            {
                return viewService;
            }

            // try Window
            viewTypeName = modelTypeName.Replace("ViewModel", "Window");
            // The last candidate, e.g. "App.Views.ShellWindow", uses a non-optional resolve, so
            // Autofac throws if none of the names is registered.
            return Container.ResolveNamed<Lazy<UIElement>>(viewTypeName);            
        }
        
        protected override object GetInstance(Type service, string key)
        {
            object instance;
            // A null, empty or whitespace key means a lookup by type alone.
            if (string.IsNullOrWhiteSpace(key))
            {
                if (this.Container.TryResolve(service, out instance))
                    return instance;
            }
            else
            {
                if (this.Container.TryResolveNamed(key, service, out instance))
                    return instance;
            }

            // Names the key when it is non-null, even if it is whitespace, and otherwise the
            // service type's name.
            throw new Exception(string.Format("Could not locate any instances of contract {0}.", key ?? service.Name));
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            // Autofac answers IEnumerable<T> with every registration of T, or an empty sequence if
            // there are none; covariance lets it be cast to IEnumerable<object> for reference
            // types.
            return this.Container.Resolve(typeof(IEnumerable<>).MakeGenericType(service)) as IEnumerable<Object>;
        }
        
        protected override void BuildUp(object instance)
        {
            // Fills the properties of an existing object that was not created by the container.
            this.Container.InjectProperties(instance);
        }
    }
}
