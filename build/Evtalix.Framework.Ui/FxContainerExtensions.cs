using System.Reflection;
using Autofac;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Registers view models, with their views, so the container creates them and
    /// AutofacBootstrapper finds the view of a model by its name.
    /// </summary>
    public static class FxContainerExtensions
    {
        /// <summary>
        /// A new instance on each resolve; settable properties the container knows (event
        /// aggregator, settings provider, window manager, notifications panel) are filled.
        /// </summary>
        public static void WithViewModel<TViewModel>(this ContainerBuilder builder)
        {
            builder.RegisterType<TViewModel>()
                .AsSelf()
                .PropertiesAutowired()
                .InstancePerDependency();
        }

        /// <summary>
        /// Registers each class of the assembly whose name ends in "ViewModel" the way
        /// WithViewModel does, and the assembly's views by their full names.
        /// </summary>
        public static void WithViewModels(this ContainerBuilder builder, Assembly assembly)
        {
            builder.RegisterAssemblyTypes(assembly)
                .Where(x => x.Name.EndsWith("ViewModel") && !x.IsAbstract)
                .AsSelf()
                .PropertiesAutowired()
                .InstancePerDependency();
            builder.WithViews(assembly);
        }
    }
}
