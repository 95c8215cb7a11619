/*
 * Registers the client and five services as single instances, so one container shares a single
 * client across them all. Because Initialize builds a new container per settings, each
 * configuration gets its own set.
 */
using Evtalix.Services.EasyProjects;
using Autofac;
using EvbeVel.Client;

namespace Evtalix.Services
{
    public class EasyProjectsServicesModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {

            builder.RegisterType<EasyProjectsClient>()
                .As<IEasyProjectsClient>()
                .SingleInstance();

            builder.RegisterType<AccountService>()
                .As<IAccountService>()
                .SingleInstance();

            builder.RegisterType<CalendarService>()
                .As<ICalendarService>()
                .SingleInstance();

            builder.RegisterType<ProjectService>()
                .As<IProjectService>()
                .SingleInstance();

            builder.RegisterType<TaskService>()
                .As<ITaskService>()
                .SingleInstance();

            builder.RegisterType<UserService>()
                .As<IUserService>()
                .SingleInstance();
        }
    }
}
