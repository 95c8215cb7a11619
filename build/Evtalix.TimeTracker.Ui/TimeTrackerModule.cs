/*
 * Autofac module that wires the time tracker UI into the container. It registers the stores and
 * repositories, and pairs each view model with its view. It exposes the settings view model as a
 * settings tab. It also registers each window-opening event class as a single shared handler under
 * its interfaces.
 */
using Evtalix.Framework;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.TimeTracker.Ui.Repository;
using Evtalix.TimeTracker.Ui.ViewModels;
using Evtalix.TimeTracker.Ui.Views;
using Autofac;

namespace Evtalix.TimeTracker.Ui
{
    public class TimeTrackerModule : Module
    {
        public const string TimeTrackerEventsLoggerName = "TimeTrackerEvents";
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // TimeTrackerStore, TimeEntryLogRepository and InvoiceRepository are singletons, so
            // every consumer shares one instance and its state.
            builder.RegisterType<TimeTrackerStore>().SingleInstance();
            // TimeEntryStorage and TimeTrackerUsersRepository keep Autofac's default lifetime, so
            // each resolution gets a new instance.
            builder.RegisterType<TimeEntryStorage>();
            builder.RegisterType<TimeEntryLogRepository>().SingleInstance();
            builder.RegisterType<InvoiceRepository>().SingleInstance();
            builder.RegisterType<TimeTrackerUsersRepository>();

            //--GLOBAL TOOLBARS
            builder.WithViewAndModel<ToolbarViewModel, ToolbarView>();

            //--REPORTS
            builder.WithViewAndModel<TimeSheetViewModel, TimeSheetView>();
            builder.WithViewAndModel<TimeEntryLogsListViewModel, TimeEntryLogsListView>();
            builder.WithViewAndModel<TimeTrackerUsersListViewModel, TimeTrackerUsersListView>();
            builder.WithViewAndModel<TimeTrackerReportViewModel, TimeTrackerReportView>();
            builder.WithViewAndModel<InvoicesListViewModel, InvoicesListView>();
            builder.WithViewAndModel<InvoiceViewModel, InvoiceView>();
            builder.WithViewAndModel<TimeSheetReportViewModel, TimeSheetReportView>();

            //--SETTINGS
            builder.WithViewAndModel<TimeTrackerSettingsViewModel, TimeTrackerSettingsView>();

            // Resolving ISettingsTabViewModel delegates to the concrete
            // TimeTrackerSettingsViewModel registration, so the instance follows that
            // registration's lifetime. A resolved collection of ISettingsTabViewModel includes
            // this tab.
            builder.Register(x => x.Resolve<TimeTrackerSettingsViewModel>()).As<ISettingsTabViewModel>();

            // AsImplementedInterfaces registers the handler only under its interfaces, such as
            // IHandle<OpenSettingsRequest>, not under its concrete type. PropertiesAutowired fills
            // its settable properties, and SingleInstance keeps one shared handler for all
            // resolutions.
            builder.RegisterType<ShowTimeTrackerSettingsEvent>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();

            // The remaining event classes follow the same pattern; an event class with no
            // registration here has no handler for its message.
            builder.RegisterType<ShowTimeTrackerLogsEvent>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();

            builder.RegisterType<ShowTimeTrackerUsersEvent>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();

            // ShowTeamSheetEvent comes from ShowTimeTrackerUsersEvent.cs and needs its own
            // registration, separate from the users event.
            builder.RegisterType<ShowTeamSheetEvent>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();

            builder.RegisterType<ShowTimeSheetWindowEvent>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();

            builder.RegisterType<ShowTimeTrackerReportEvent>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();

            builder.RegisterType<OpenInvoicesWindowEvent>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();

            builder.RegisterType<MakeInvoiceWindowEvent>()
                .AsImplementedInterfaces()
                .PropertiesAutowired()
                .SingleInstance();
        }
    }
}
