using System;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using Caliburn.Micro;
using Evtalix.EasyProjects.Ui.Modules;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Infrastructure;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Ui;
using Evtalix.Office.Common;
using Evtalix.Office.Common.Services;
using Evtalix.Office.Outlook.Addin.EasyProjects;
using Evtalix.Office.Outlook.Modules;
using Evtalix.Office.Outlook.Ui;
using Evtalix.Services;
using Evtalix.TimeTracker.Addin;
using Evtalix.TimeTracker.Ui;
using NLog;

namespace Evtalix.Office.Outlook.Addin
{
    /// <summary>
    /// The Easy Projects add-in. Office asks for its ribbon first (the ribbon view model is created
    /// then); once Outlook has started, the delayed start builds the container from the modules of
    /// each assembly, hands it to Caliburn (IoC) and publishes AppInitialized, on which the first
    /// sync runs.
    /// </summary>
    public sealed partial class ThisAddIn
    {
        private EasyProjectsRibbonViewModel _ribbonViewModel;
        private IContainer _container;
        private AutofacBootstrapper _bootstrapper;

        protected override void InitializeLogger()
        {
            LogManager.Configuration = NLogBootstrapper.GetDefaultConfiguration("EasyProjects Addin");
        }

        protected override Logger GetLogger()
        {
            return LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// One ribbon view model for Office's ribbons and the container: the container fills its
        /// services when it is built.
        /// </summary>
        protected override IRibbonViewModel GetRibbonViewModel()
        {
            return _ribbonViewModel ?? (_ribbonViewModel = new EasyProjectsRibbonViewModel());
        }

        protected override void DelayedStart()
        {
            MultiplatformDllLoader.Initialize();

            var builder = new ContainerBuilder();
            RegisterServices(builder);
            RegisterViews(builder);
            _container = builder.Build();
            // The language chosen in the settings (the Customize tab), before any view is made.
            LocalizingModule.Localize(_container.Resolve<Evtalix.Framework.Settings.ISettingsProvider>(), System.Globalization.CultureInfo.CurrentUICulture);

            StartCaliburn(_container);
            PublishAppInitialized(_container);
        }

        /// <summary>
        /// The services, sync and Outlook handlers of the add-in: the registrations that name no
        /// view.
        /// </summary>
        internal void RegisterServices(ContainerBuilder builder)
        {
            builder.RegisterInstance(new EasyProjectsAddinProductInfo()).As<IProductInfo>();
            builder.RegisterType<LoggedEventAggregator>().As<IEventAggregator>().SingleInstance();

            builder.RegisterModule<NLogLoggerAutofacModule>();
            builder.WithAutofacLogging();
            builder.RegisterModule<FrameworkModule>();
            builder.UseJsonSettingsProvider();
            // The Easy Projects connection (UseEpService), the sync jobs and importers, the login
            // tab and the task details' tabs.
            builder.RegisterModule<EasyProjectsAddinModule>();

            // The running Outlook, with the add-in's task panes.
            builder.RegisterInstance(new OlApplicationWrapper(Application) { CustomTaskPanes = CustomTaskPanes });
            builder.RegisterType<OutlookService>().SingleInstance();
            builder.UseConnectorUiEvents();
            builder.UseUiNotifications();
            builder.UseSync();

            // The ribbon Office already holds: the container sets its services.
            builder.RegisterInstance((EasyProjectsRibbonViewModel)GetRibbonViewModel())
                .AsSelf()
                .As<IRibbonViewModel>()
                .As<ServiceRibbonViewModelBase>()
                .PropertiesAutowired();

            // Time tracking of the open Outlook items; the time sheet opens their entries through it.
            builder.RegisterType<TaskAdapterEntryKeyProvider>().As<IEntryKeyProvider>();
            builder.RegisterType<TimeTrackerHandler>().As<IStartable>().As<IEntryService>().SingleInstance();
        }

        /// <summary>
        /// The modules that register views (WPF) with their view models: the UI framework (window
        /// manager, message service, the auto-subscription of handlers), the Easy Projects windows,
        /// the time tracker and the Outlook connection with its settings tabs.
        /// </summary>
        internal void RegisterViews(ContainerBuilder builder)
        {
            builder.AddUiModule();
            builder.RegisterModule<EasyProjectsUiModule>();
            builder.RegisterModule<TimeTrackerModule>();
            builder.UseOutlookConnection();
        }

        /// <summary>
        /// Outlook is no WPF application: the add-in's windows and the bootstrapper need one, kept
        /// until Outlook closes. The bootstrapper points Caliburn's IoC at the container.
        /// </summary>
        private void StartCaliburn(IContainer container)
        {
            new System.Windows.Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            _bootstrapper = new AutofacBootstrapper(container, false);
        }

        /// <summary>
        /// AppInitialized, with the account of the connection once it has connected (without one
        /// when it can't: not configured, or the service is not reachable).
        /// </summary>
        internal async Task PublishAppInitialized(IContainer container)
        {
            AccountInfo accountInfo = null;
            try
            {
                accountInfo = (await container.Resolve<Task<IConnection>>()).AccountInfo;
            }
            catch (Exception e)
            {
                GetLogger().Warn(e, "Not connected at start.");
            }

            container.Resolve<IEventAggregator>().PublishOnUIThread(new AppInitialized { AccountInfo = accountInfo });
        }

        protected override void DoShutdown()
        {
            _bootstrapper?.Dispose();
            _container?.Dispose();
        }
    }
}
