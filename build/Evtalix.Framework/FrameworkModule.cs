/*
 * Autofac module that registers the framework's core services when it is loaded into a container
 * builder. Most services are single shared instances exposed through their interfaces. The
 * settings provider has no lifetime set, so a new one is created for each dependency.
 */
using Evtalix.Framework.Common;
using Evtalix.Framework.Core;
using Evtalix.Framework.EventHandlers;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using Autofac;

namespace Evtalix.Framework
{
    public class FrameworkModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            builder.RegisterType<EvtalixServicesClient>().SingleInstance();
            builder.RegisterType<TelemetryProvider>().As<ITelemetryProvider>().SingleInstance();
            builder.RegisterType<LicenseService>().As<ILicenseService>().SingleInstance();
            builder.RegisterType<SoftwareService>().As<ISoftwareService>().SingleInstance();
            builder.RegisterType<MailService>().As<IMailService>().SingleInstance();
            // AutoActivate builds this service, and the next one, when the container is built,
            // even if nothing resolves them.
            builder.RegisterType<WebBrowserService>().As<IWebBrowserService>().SingleInstance().AutoActivate();
            builder.RegisterType<UpdateInstalledFlag>().SingleInstance().AutoActivate();
            builder.RegisterType<EvtalixTypedSettingsProvider<CommonSettings>>().As<ISettingsProvider<CommonSettings>>();
        }
    }
}
