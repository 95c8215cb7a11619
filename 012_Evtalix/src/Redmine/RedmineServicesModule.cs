using Evtalix.Services;
using Autofac;
using NLog;

namespace Evtalix.Redmine
{
    public class RedmineServicesModule : Module
    {
        private static readonly ILogger _logger = LogManager.GetLogger("Redmine");

        /// <summary>
        /// Registers the connection, REST client, URL service and connection manager with the
        /// container, each shared within a lifetime scope.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType(typeof(Evtalix.Services.Redmine.RedmineConnection))
                   .InstancePerLifetimeScope();

            builder.RegisterType(typeof(RedmineRestClient))
                   .InstancePerLifetimeScope();


            // The later InstancePerLifetimeScope call overrides SingleInstance, so each lifetime
            // scope gets its own URL service.
            builder.RegisterType(typeof(RedmineUrlService))
                   .As<IUrlService>()
                   .SingleInstance()
                   .InstancePerLifetimeScope();

            // Built automatically when the container is built, and only once.
            builder.RegisterType<AutoActivateLicenseByRedmineOffice>().AutoActivate().SingleInstance();

            builder.RegisterType<ConnectionManager<Evtalix.Services.Redmine.RedmineConnection>>()
                   .As<IConnectionManager>()
                   .InstancePerLifetimeScope();
        }
    }
}
