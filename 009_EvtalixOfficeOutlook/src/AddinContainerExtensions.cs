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
    /// <summary>
    /// Container registration for the add-in, grouped so a host can opt into the connection, UI
    /// events, notifications and each kind of sync separately.
    /// </summary>
    public static class AddinContainerExtensions
    {
        public static ContainerBuilder UseOutlookConnection(this ContainerBuilder builder)
        {
            // One connection per lifetime scope, exposed both as itself and through all its
            // interfaces, so the repositories resolved in the same scope share it.
            builder.RegisterType(typeof(OutlookConnection)).AsImplementedInterfaces()
                .AsSelf()
                .InstancePerLifetimeScope();

            builder.RegisterType(typeof(TaskLocator)).InstancePerLifetimeScope();


            builder.RegisterType(typeof(TaskCalendarRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(TaskQueryRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(CalendarRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(ContactRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(CustomerRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(TaskRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(TaskWatchedRepository)).InstancePerLifetimeScope();

            builder.RegisterType(typeof(MessagesToPostRepository)).InstancePerLifetimeScope();
            builder.RegisterType(typeof(NewsToPostRepository)).InstancePerLifetimeScope();

            // Registered without a lifetime, so a new store object is created on every resolve.
            builder.RegisterType<OutlookStore>();
            // The root folder is resolved through the connection each time, so it follows
            // whichever store the connection of the current scope holds.
            builder.Register(c => c.Resolve<OutlookConnection>().Store.RootFolder);

#if OUTLOOK_PANES // part 2: the explorer attacher, the linked-task pane and its view come into the build with the ribbon
            // Created once when the container is built, so it is running before anything asks for
            // it.
            builder.RegisterType<ExplorerAttacher>().As<ExplorerAttacher>().SingleInstance().AutoActivate();
            builder.RegisterType<CustomPanesManager>().As<IExplorerAttached>().SingleInstance();
#endif
            builder.RegisterType<EvtalixTypedSettingsProvider<PanesSettings>>()
                .As<ISettingsProvider<PanesSettings>>();

            builder.RegisterType<EvtalixTypedSettingsProvider<CalendarSyncSettings>>()
                .As<ISettingsProvider<CalendarSyncSettings>>();

#if OUTLOOK_PANES
            // Common
            builder.WithViewAndModel<LinkedTaskPaneViewModel, LinkedTaskPaneView>();
#endif

            // Each settings tab uses the same view, with the view model typed by the settings
            // class it edits.
            builder.UseAddinSettingsTab<Framework.Ui.Views.Settings.MetaSettingsView,
                Framework.Ui.ViewModels.Settings.MetaSettingsViewModel<Framework.Settings.ConvertToSettings>>();
            builder.UseAddinSettingsTab<Framework.Ui.Views.Settings.MetaSettingsView,
                Framework.Ui.ViewModels.Settings.MetaSettingsViewModel<Framework.Settings.StorageSettings>>();

            return builder;
        }

        /// <summary>
        /// The handlers are registered as IStartable singletons, so Autofac starts each one once
        /// when the container is built. Their properties are filled in after construction.
        /// </summary>
        public static ContainerBuilder UseConnectorUiEvents(this ContainerBuilder builder)
        {
#if OUTLOOK_PANES // part 2: the request handlers and the solution module come into the build with the ribbon
            // Add Events (2-nd)
            builder.RegisterType<CopyAndDisplayRequestHandler>()
                .AsSelf()
                .As<IStartable>()
                .SingleInstance()
                .PropertiesAutowired();

            builder.RegisterType<DisplayRequestHandler>()
                .As<IStartable>()
                .SingleInstance()
                .PropertiesAutowired();

            builder.RegisterType<DragAndDropFileEventHandler>()
                .As<IStartable>()
                .SingleInstance()
                .PropertiesAutowired();

            // Activated when the container is built rather than when first resolved.
            builder.RegisterType<AddinSolutionModule>()
                .AutoActivate()
                .SingleInstance();

#endif

            builder.RegisterType<EvtalixTypedSettingsProvider<OutlookUiSettings>>()
                .As<ISettingsProvider<OutlookUiSettings>>();

            return builder;
        }

        public static ContainerBuilder UseUiNotifications(this ContainerBuilder builder)
        {
#if OUTLOOK_PANES // part 2: NotifyService, with the notifications generator
            builder.RegisterType<NotifyService>().SingleInstance();
#endif
            return builder;
        }

        public static ContainerBuilder UseSync(this ContainerBuilder builder)
        {
            // A single sync manager, created eagerly when the container is built and reachable
            // through every interface it implements.
            builder.RegisterType<SyncManager>()
                .AsImplementedInterfaces()
                .AsSelf()
                .SingleInstance()
                .AutoActivate();

            return builder;
        }

        public static ContainerBuilder AddActivitiesSync(this ContainerBuilder builder)
        {
            // Several services register under IQuickSyncService, so a consumer that resolves the
            // collection gets all of them; resolving just one returns the last one registered.
            builder.RegisterType<ProjectDeletedSyncService>()
                .As<IQuickSyncService>()
                .PropertiesAutowired()
                .SingleInstance();

            builder.RegisterType<TaskDeletedSyncService>()
                .As<IQuickSyncService>()
                .PropertiesAutowired()
                .SingleInstance();

            // Created when the container is built, so task sync starts without being resolved;
            // properties are filled in after construction.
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
