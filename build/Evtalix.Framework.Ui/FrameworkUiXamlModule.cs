/*
 * Autofac module that, once loaded, registers one shared window manager, this assembly's views and
 * a license detail settings tab.
 */
using Autofac;
using Autofac.Builder;
using Autofac.Core.Registration;
using Evtalix.Framework.Ui.Controls;
using Evtalix.Framework.Ui.ViewModels.Common;
using Evtalix.Framework.Ui.Views.Common;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui
{
    /// <summary>Defines the <see cref="FrameworkUiXamlModule" />.</summary>
    public class FrameworkUiXamlModule : Module
    {
        #region Methods

        /// <summary>The Load.</summary>
        /// <param name="builder">The builder<see cref="ContainerBuilder"/>.</param>
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // SingleInstance gives every resolution of IWindowManager the same CustomWindowManager
            // object for the container's lifetime.
            builder.RegisterType<CustomWindowManager>()
                .As<IWindowManager>()
                .SingleInstance();
            builder.WithViews(ThisAssembly);
            // Pairs LicenseDetailView with LicenseDetailViewModel as an add-in settings tab.
            builder.UseAddinSettingsTab<LicenseDetailView, LicenseDetailViewModel>();
        }

        #endregion Methods
    }
}
