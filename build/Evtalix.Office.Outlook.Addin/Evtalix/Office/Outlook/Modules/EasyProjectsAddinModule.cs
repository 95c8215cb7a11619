/*
 * Autofac module that registers the add-in's services and views. Import, sync and calendar
 * services are registered as single shared instances under every interface they implement. The
 * login view model becomes a settings tab, and seven view models are registered as task-details
 * tabs. The current Windows credentials are provided as ICredentials, and the Get Started and Get
 * Trial UI modules are created as soon as the container is built.
 */
using Evtalix.EasyProjects.Ui.ViewModels.Connection;
using Evtalix.EasyProjects.Ui.ViewModels.TaskView;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.Office.Outlook.Sync;
using Evtalix.Services.EasyProjects;
using Autofac;
using System.Net;

namespace Evtalix.Office.Outlook.Modules
{
    public class EasyProjectsAddinModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // SingleInstance with AsImplementedInterfaces gives one shared object per container
            // behind all its interfaces, and PropertiesAutowired fills its settable properties
            // from the container after it is constructed.
            builder.RegisterType<InboxByMessagesImportService>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();
            builder.RegisterType<InboxByNewsImportService>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();

            builder.AddActivitiesSync();

            builder.RegisterType<CustomerImportService>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();

            builder.RegisterType<ContactsImportService>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();

            builder.RegisterType<CalendarEventsSyncByAllService>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();

            builder.RegisterType<CalendarExportService>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();

            // ExternallyOwned means the container will not dispose these instances; whoever uses
            // them is responsible for their lifetime.
            builder.RegisterType<EasyProjectsLoginViewModel>()
                .As<ISettingsTabViewModel>()
                .ExternallyOwned()
                .PropertiesAutowired();

            // DefaultNetworkCredentials are the credentials of the logged-on Windows user,
            // registered as a ready-made instance and not disposed by the container.
            builder.RegisterInstance(CredentialCache.DefaultNetworkCredentials)
                .As<ICredentials>()
                .ExternallyOwned();
            builder.UseEpService();


            // Several types are registered under ITaskDetailsTabViewModel. Resolving
            // IEnumerable<ITaskDetailsTabViewModel> returns all of them in registration order,
            // while resolving a single one returns the last registered, DescriptionViewModel.
            builder.RegisterType<MembersGridViewModel>()
                .As<ITaskDetailsTabViewModel>()
                .ExternallyOwned()
                .PropertiesAutowired();

            builder.RegisterType<AttachmentsGridViewModel>()
                .As<ITaskDetailsTabViewModel>()
                .ExternallyOwned()
                .PropertiesAutowired();

            builder.RegisterType<MessagesGridViewModel>()
                .As<ITaskDetailsTabViewModel>()
                .ExternallyOwned()
                .PropertiesAutowired();

            builder.RegisterType<TimeLogsGridViewModel>()
                .As<ITaskDetailsTabViewModel>()
                .ExternallyOwned()
                .PropertiesAutowired();

            builder.RegisterType<AdditionalFieldsViewModel>()
                .As<ITaskDetailsTabViewModel>()
                .ExternallyOwned()
                .PropertiesAutowired();
            builder.RegisterType<CustomFieldsViewModel>()
                .As<ITaskDetailsTabViewModel>()
                .ExternallyOwned()
                .PropertiesAutowired();

            builder.RegisterType<DescriptionViewModel>()
                .As<ITaskDetailsTabViewModel>()
                .ExternallyOwned()
                .PropertiesAutowired();

            // AutoActivate makes the container create this singleton when it is built, even if
            // nothing ever resolves it.
            builder.RegisterType<Evtalix.Office.Outlook.Ui.GetStartedModule>()
                .AutoActivate()
                .SingleInstance();

            builder.RegisterType<Evtalix.Office.Outlook.Ui.GetTrialModule>()
                .AutoActivate()
                .SingleInstance();
        }
    }
}
