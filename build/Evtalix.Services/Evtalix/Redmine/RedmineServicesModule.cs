/*
 * Registers the Redmine services with Autofac, most of them once per lifetime scope, so within a
 * scope the connection, REST client, shared API client and connection manager are single shared
 * instances. The connection handed to consumers is resolved through the connection manager rather
 * than constructed directly.
 */
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using Evtalix.Redmine.SharedApi;
using Evtalix.Services;
using Autofac;
using NLog;

namespace Evtalix.Redmine
{
    public class RedmineServicesModule : Module
    {
        private static readonly ILogger _logger = LogManager.GetLogger("Redmine");

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType(typeof(Evtalix.Services.Redmine.RedmineConnection))
                   .InstancePerLifetimeScope();

            builder.RegisterType(typeof(RedmineRestClient))
                   .InstancePerLifetimeScope();

            // The shared API client the REST client and the connection of a scope share.
            builder.RegisterType<SharedApiClient>()
                   .InstancePerLifetimeScope();


            // The later InstancePerLifetimeScope call sets the lifetime that takes effect, so each
            // scope gets its own URL service.
            builder.RegisterType(typeof(RedmineUrlService))
                   .As<IUrlService>()
                   .SingleInstance()
                   .InstancePerLifetimeScope();

            builder.RegisterType<ConnectionManager<Evtalix.Services.Redmine.RedmineConnection>>()
                   .As<IConnectionManager>()
                   .InstancePerLifetimeScope();

            // What the sync services and windows ask for: the scope's connected connection.
            builder.Register(c => c.Resolve<IConnectionManager>().GetConnection()).ExternallyOwned();

            // No lifetime is specified, so each resolve creates a new settings provider.
            builder.RegisterType<EvtalixTypedSettingsProvider<ServiceSettings>>()
                   .As<ISettingsProvider<ServiceSettings>>();
        }
    }
}
