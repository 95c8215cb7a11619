/*
 * Extension methods that add the Outlook add-in's registrations to an Autofac ContainerBuilder,
 * grouped so a host can chain only the parts it needs. UseOutlookConnection sets up the
 * connection, repositories, store root folder, panes and settings tabs. UseConnectorUiEvents adds
 * event handlers and hooks, UseUiNotifications adds notices, and UseSync adds the sync manager.
 * The Add*Sync methods add the individual sync services. Each method returns the same builder so
 * the calls can be chained.
 */
using System.ComponentModel.Design;
using Autofac;
using Evtalix.Framework;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using Evtalix.Framework.Ui;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Office.Outlook.Sync;
using Evtalix.Office.Outlook.Ui;
using Evtalix.Office.Outlook.ViewModels;
using Evtalix.Office.Outlook.Views;
using Evtalix.Office.Outlook.OutlookIntegration;

namespace Evtalix.Office.Outlook
{
    public static class AddinContainerExtensions
    {
        public static ContainerBuilder UseOutlookConnection(this ContainerBuilder builder)
        {
            // One OutlookConnection per lifetime scope, resolvable as itself and as each interface
            // it implements, so all of them share one instance within a scope.
            builder.RegisterType(typeof(OutlookConnection)).AsImplementedInterfaces()
                .AsSelf()
                .InstancePerLifetimeScope();

            builder.RegisterType(typeof(TaskLocator)).InstancePerLifetimeScope();


            // Repositories are per lifetime scope, so components resolved in the same scope share
            // one instance of each.
            builder.RegisterType(typeof(TaskCalendarRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(TaskQueryRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(CalendarRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(ContactRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(CustomerRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(TaskRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(TaskWatchedRepository)).InstancePerLifetimeScope();

            builder.RegisterType(typeof(MessagesToPostRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(NewsToPostRepository)).InstancePerLifetimeScope();

            // No lifetime is given, so Autofac's default applies and each resolve creates a new
            // OutlookStore.
            builder.RegisterType<OutlookStore>();
            // The lambda runs on every resolve of the root folder's type and reads it from the
            // scope's OutlookConnection.Store. Resolving it therefore requires OutlookConnection
            // to be resolvable.
            builder.Register(c => c.Resolve<OutlookConnection>().Store.RootFolder);

            // AutoActivate makes Autofac create the single ExplorerAttacher as soon as the
            // container is built, without anyone requesting it.
            builder.RegisterType<ExplorerAttacher>().As<ExplorerAttacher>().SingleInstance().AutoActivate();
            // Exposed only as IExplorerAttached, so it cannot be resolved by its own type.
            builder.RegisterType<CustomPanesManager>().As<IExplorerAttached>().SingleInstance();
            builder.RegisterType<EvtalixTypedSettingsProvider<PanesSettings>>()
                .As<ISettingsProvider<PanesSettings>>();

            builder.RegisterType<EvtalixTypedSettingsProvider<CalendarSyncSettings>>()
                .As<ISettingsProvider<CalendarSyncSettings>>();

            // Common
            builder.WithViewAndModel<LinkedTaskPaneViewModel, LinkedTaskPaneView>();

            // Two generic metadata-driven tabs, one for each settings type passed to
            // MetaSettingsViewModel.
            builder.UseAddinSettingsTab<Framework.Ui.Views.Settings.MetaSettingsView,
                Framework.Ui.ViewModels.Settings.MetaSettingsViewModel<Framework.Settings.ConvertToSettings>>();
            builder.UseAddinSettingsTab<Framework.Ui.Views.Settings.MetaSettingsView,
                Framework.Ui.ViewModels.Settings.MetaSettingsViewModel<Framework.Settings.StorageSettings>>();
            // The add-in's own tabs: the calendar sync and the task window's customizing.
            builder.UseAddinSettingsTab<CalendarSyncOptionsView, CalendarSyncOptionsViewModel>();
            builder.UseAddinSettingsTab<CustomizeView, CustomizeViewModel>();

            return builder;
        }

        public static ContainerBuilder UseConnectorUiEvents(this ContainerBuilder builder)
        {
            // Add Events (2-nd)
            builder.RegisterType<CopyAndDisplayRequestHandler>()
                .AsSelf()
                .As<IStartable>()
                .SingleInstance()
                .PropertiesAutowired();

            // Registered as IStartable, so Autofac calls Start on the single instance once the
            // container is built. PropertiesAutowired also fills its settable properties from the
            // container.
            builder.RegisterType<DisplayRequestHandler>()
                .As<IStartable>()
                .SingleInstance()
                .PropertiesAutowired();

            builder.RegisterType<DragAndDropFileEventHandler>()
                .As<IStartable>()
                .SingleInstance()
                .PropertiesAutowired();

            // Created once when the container is built because of AutoActivate.
            builder.RegisterType<AddinSolutionModule>()
                .AutoActivate()
                .SingleInstance();

            // The Outlook event handlers, created when the container is built: task edits and
            // deletes go to the service, a task moved to another project's folder changes its
            // project, the add-in's folders keep their menus, a reply to a linked mail goes to its
            // task, a licence mail is offered for activation and the language follows the settings.
            builder.RegisterType<TaskItemEventHandler>();
            // No lifetime is given, so each resolve of this type or TaskItemEventHandler returns a
            // new instance.
            builder.RegisterType<AppointmentItemEventHandler>();
            builder.RegisterType<TaskItemInlineChangesObserver>();
            builder.RegisterType<TaskItemListener>().As<IStartable>().SingleInstance();
            builder.RegisterType<FolderEventHandler>().AsSelf().AutoActivate().SingleInstance();
            builder.RegisterType<UiHooks>().As<IStartable>().SingleInstance();
            builder.RegisterType<ItemSendHook>().AutoActivate().SingleInstance();
            builder.RegisterType<AutoActivateLicenseByMail>().AutoActivate().SingleInstance();
            builder.RegisterType<LocalizingModule>().AutoActivate().SingleInstance();


            builder.RegisterType<EvtalixTypedSettingsProvider<OutlookUiSettings>>()
                .As<ISettingsProvider<OutlookUiSettings>>();

            return builder;
        }

        public static ContainerBuilder UseUiNotifications(this ContainerBuilder builder)
        {
            // One NotifyService for the whole container; it is created only when first resolved,
            // since it is not auto-activated.
            builder.RegisterType<NotifyService>().SingleInstance();
            // A notice for each task changed on the service.
            builder.RegisterType<NotificationsGenerator>().AutoActivate().SingleInstance();
            return builder;
        }

        public static ContainerBuilder UseSync(this ContainerBuilder builder)
        {
            // The single SyncManager is reachable as itself and through each interface it
            // implements, and is created at container build.
            builder.RegisterType<SyncManager>()
                .AsImplementedInterfaces()
                .AsSelf()
                .SingleInstance()
                .AutoActivate();

            return builder;
        }

        public static ContainerBuilder AddActivitiesSync(this ContainerBuilder builder)
        {
            // Both services are registered under IQuickSyncService. Resolving
            // IEnumerable<IQuickSyncService> returns both, while resolving a single
            // IQuickSyncService gives the one registered last.
            builder.RegisterType<ProjectDeletedSyncService>()
                .As<IQuickSyncService>()
                .PropertiesAutowired()
                .SingleInstance();

            builder.RegisterType<TaskDeletedSyncService>()
                .As<IQuickSyncService>()
                .PropertiesAutowired()
                .SingleInstance();

            builder.RegisterType<TaskSyncService>()
                .AsImplementedInterfaces()
                .AsSelf()
                .PropertiesAutowired()
                .SingleInstance()
                .AutoActivate();
            return builder;
        }

        public static ContainerBuilder AddQueryActivitiesSync(this ContainerBuilder builder)
        {
            // Optional sync service for query folders, started at build like TaskSyncService;
            // hosts that do not call this method get no query sync.
            builder.RegisterType<QueryTaskSyncService>()
                .AsImplementedInterfaces()
                .AsSelf()
                .PropertiesAutowired()
                .SingleInstance()
                .AutoActivate();

            return builder;
        }

        public static ContainerBuilder AddWatchedActivitiesSync(this ContainerBuilder builder)
        {
            builder.RegisterType<WatchedSyncService>()
                .AsImplementedInterfaces()
                .AsSelf()
                .PropertiesAutowired()
                .SingleInstance()
                .AutoActivate();

            return builder;
        }
    }
}
