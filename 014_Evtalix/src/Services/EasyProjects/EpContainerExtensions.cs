using Evtalix.Framework.Settings;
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
            
            builder.RegisterType<FixHosteEpHttp>()
                .As<IStartable>()
                .AutoActivate();

            builder.RegisterType<ConnectionManager<EasyProjectsConnection>>()
                .As<IConnectionManager>()
                .InstancePerLifetimeScope();

            return builder;
        }
    }
}
