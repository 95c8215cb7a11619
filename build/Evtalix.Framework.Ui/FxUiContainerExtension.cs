using System;
using System.Reflection;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.Framework.Ui.Views.Framework;
using Autofac;
using Module = Autofac.Module;
using System.Windows;
using System.Windows.Controls;
using NLog;
using System.Linq;

namespace Evtalix.Framework.Ui {
    /// <summary>
    /// Extension of container builder to register some Framework.UI objects
    /// </summary>
    public static class FxUiContainerExtension
    {
        static readonly Logger _logger = LogManager.GetLogger("FxUiContainerExtension");

        #region WithViewAndModel

        /// <summary>
        /// Register both view and viewmodel for deferred creation
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <typeparam name="TView"></typeparam>
        /// <param name="builder"></param>
        /// <seealso cref="WithView"/>
        public static void WithViewAndModel<TViewModel, TView>(
            this ContainerBuilder builder)
            where TViewModel : ViewModelBase
        {
            // The view model is registered first, then the view; the two registrations stay
            // independent of each other.
            FxContainerExtensions.WithViewModel<TViewModel>(builder);
            WithView<TView>(builder);
        }

        #endregion

        #region With view

        /// <summary>
        /// Register single view.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="builder"></param>
        public static void WithView<T>(this ContainerBuilder builder)
        {
            // Each resolve creates a new view, and the container never disposes it; whoever
            // resolves it owns its lifetime. The full type name lets callers resolve the view by
            // name as a UIElement.
            builder.RegisterType<T>()
                .AsSelf()
                .As<UIElement>()
                .Named<UIElement>(typeof(T).FullName)
                .ExternallyOwned()
                .InstancePerDependency();
        }

        /// <summary>
        /// Register Views of this assembly. Views ending with "View"
        /// will be registered.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="assembly"></param>
        /// <remarks>Views are registerer as <see cref="UIElement"/></remarks>
        public static void WithViews(this ContainerBuilder builder, Assembly assembly)
        {
            // Only UserControl types whose names end in "View" are picked up; other user controls
            // in the assembly are skipped.
            builder.RegisterAssemblyTypes(assembly)
                .AssignableTo<UserControl>()
                .Where(x => x.Name.EndsWith("View"))
                .As<UIElement>()
                .AsSelf()
                .Named<UIElement>(t => t.FullName)
                .ExternallyOwned()
                .InstancePerDependency();
            // Windows qualify when their names end in either "View" or "Window", under the same
            // per-dependency, externally owned rules as the user controls.
            builder.RegisterAssemblyTypes(assembly)
                .AssignableTo<Window>()
                .Where(x => x.Name.EndsWith("View") || x.Name.EndsWith("Window"))
                .As<UIElement>()
                .AsSelf()
                .Named<UIElement>(t => t.FullName)
                .ExternallyOwned()
                .InstancePerDependency();
        }

        #endregion

        /// <summary>
        /// Add all modules defined in Framework.Ui.
        /// </summary>
        /// <param name="builder"></param>
        public static void AddUiModule(this ContainerBuilder builder)
        {
            // Registers both Framework.Ui modules so a client needs only this one call.
            builder.RegisterModule<FrameworkUiModule>();
            builder.RegisterModule<FrameworkUiXamlModule>();
        }

        /// <summary>
        /// Used in client applications to register a settings tab with view and ISettingsTabViewModel.
        /// </summary>
        /// <typeparam name="V"></typeparam>
        /// <typeparam name="VM"></typeparam>
        /// <param name="builder"></param>
        /// <returns></returns>
        public static ContainerBuilder UseAddinSettingsTab<V, VM>(this ContainerBuilder builder) where VM : ViewModelBase, ISettingsTabViewModel
        {
            builder.WithViewAndModel<VM, V>();
            // ISettingsTabViewModel resolves through the VM registration, so it gets the same
            // lifetime as resolving VM directly.
            builder.Register(x => x.Resolve<VM>()).As<ISettingsTabViewModel>();
            return builder;
        }
    }
}
