/*
 * Registers the Easy Projects services in an Autofac container builder and returns the same
 * builder so registrations can be chained. The URL service, connection and connection manager are
 * shared within a lifetime scope, and a settings fix-up starts as soon as the container is built.
 */
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using Autofac;
using Autofac.Builder;

namespace Evtalix.Services.EasyProjects
{
    public static class EpContainerExtensions
    {
        public static ContainerBuilder UseEpService(this ContainerBuilder builder)
        {
            builder.RegisterType<EpUrlService>()
                .As<IUrlService>()
                .SingleInstance()
                .InstancePerLifetimeScope();

            builder.RegisterType<EasyProjectsConnection>()
                .InstancePerLifetimeScope();
            
            // IStartable with AutoActivate makes Autofac call Start when the container is built,
            // so the http-to-https fix-up runs at startup.
            builder.RegisterType<FixHosteEpHttp>()
                .As<IStartable>()
                .AutoActivate();

            builder.RegisterType<ConnectionManager<EasyProjectsConnection>>()
                .As<IConnectionManager>()
                .InstancePerLifetimeScope();

            // What the sync services and windows ask for: the scope's connected connection.
            builder.Register(c => c.Resolve<IConnectionManager>().GetConnection()).ExternallyOwned();

            // No lifetime is given, so each resolve gets a new settings provider.
            builder.RegisterType<EvtalixTypedSettingsProvider<ServiceSettings>>()
                .As<ISettingsProvider<ServiceSettings>>();

            return builder;
        }
    }
}
