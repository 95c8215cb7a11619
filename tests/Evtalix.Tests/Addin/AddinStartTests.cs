using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Autofac;
using Autofac.Core;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.EasyProjects.Ui.Settings;
using Evtalix.Framework.Infrastructure;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using Evtalix.Framework.Ui;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook;
using Evtalix.Office.Outlook.Addin;
using Evtalix.Office.Outlook.Addin.EasyProjects;
using Evtalix.Office.Outlook.Sync;
using Evtalix.Tests.Outlook;
using Evtalix.TimeTracker.Addin;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Repository;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Xunit;

namespace Evtalix.Tests.Addin
{
    /// <summary>
    /// The add-in's start (ThisAddIn) in the Outlook stand-in against the Easy Projects server
    /// stand-in. Its delayed start builds the container from RegisterServices (no view) and
    /// RegisterViews (the modules that register views: under Mono they cannot be loaded), then hands
    /// it to Caliburn's bootstrapper (WPF). Here the container is built from the add-in's own
    /// RegisterServices and, for what RegisterViews registers, the same services without their
    /// views; IoC is pointed at it as AutofacBootstrapper points it.
    /// </summary>
    public class AddinStartTests : OutlookTestsBase
    {
        private ThisAddIn _addin;

        private class Windows : IWindowManager
        {
            public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null) => true;

            public void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null) { }
        }

        private class AppInitializedListener : IHandle<AppInitialized>
        {
            public readonly TaskCompletionSource<AppInitialized> Published = new TaskCompletionSource<AppInitialized>();

            public void Handle(AppInitialized message) => Published.TrySetResult(message);
        }

        /// <summary>
        /// Subscribes the listener as the aggregator's first subscriber: the aggregator hands a
        /// message to its subscribers in one pass that stops at the first that throws, and
        /// OutlookConnection's handler of AppInitialized names a WPF message box, which Mono can't
        /// compile.
        /// </summary>
        private class SubscribeFirst : Autofac.Module
        {
            private readonly object _listener;

            public SubscribeFirst(object listener) => _listener = listener;

            protected override void AttachToComponentRegistration(IComponentRegistry componentRegistry, IComponentRegistration registration)
            {
                if (registration.Services.Contains(new TypedService(typeof(IEventAggregator))))
                    registration.Activated += (sender, e) => ((IEventAggregator)e.Instance).Subscribe(_listener);
            }
        }

        private readonly AppInitializedListener _initialized = new AppInitializedListener();

        private readonly Func<Assembly> _entryAssembly = EvtalixApplication.GetEntryAssembly;

        public override void Dispose()
        {
            EvtalixApplication.GetEntryAssembly = _entryAssembly;
            base.Dispose();
        }

        private void StartAddin()
        {
            // The add-in base makes its own assembly the entry assembly (SetExecutingAssembly, through
            // the .NET Framework runtime's private fields, which Mono's are not); the product info
            // reads its attributes from it.
            EvtalixApplication.GetEntryAssembly = () => typeof(EvtalixOutlookAddinBase).Assembly;
            StartServer();
            MultiplatformDllLoader.Initialize();
            var services = new ServiceContainer();
            services.AddService(typeof(Application), _outlook);
            _addin = new ThisAddIn(new Factory(), services);

            var builder = new ContainerBuilder();
            _addin.RegisterServices(builder);
            // RegisterViews without its views: the auto-subscription, window manager and message
            // service of the UI framework, the Easy Projects UI settings, the time tracker's store
            // and the Outlook connection.
            builder.RegisterModule<EventAggregationAutoSubscriptionModule>();
            builder.RegisterModule(new SubscribeFirst(_initialized));
            builder.RegisterType<Windows>().As<IWindowManager>().SingleInstance();
            builder.RegisterType<MessageService>().As<IMessageService>().SingleInstance();
            builder.RegisterType<EvtalixTypedSettingsProvider<UiSettings>>().As<ISettingsProvider<UiSettings>>();
            builder.RegisterType<TimeTrackerStore>().SingleInstance();
            builder.RegisterType<TimeEntryStorage>();
            builder.RegisterType<TimeEntryLogRepository>().SingleInstance();
            RegisterOutlookConnection(builder);

            // Ann's saved sign-in, where the add-in's settings provider reads it.
            SaveSignIn(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), EvtalixApplication.AppDataProductFolder));
            _container = builder.Build();
            IoC.GetInstance = (type, key) => key == null ? _container.Resolve(type) : _container.ResolveNamed(key, type);
            IoC.GetAllInstances = type => ((System.Collections.IEnumerable)_container.Resolve(typeof(IEnumerable<>).MakeGenericType(type))).Cast<object>();
        }

        /// <summary>
        /// Office reads the ribbon of Outlook's main window and calls its callbacks by name on the
        /// ribbon view model (through RibbonExtensibilityProxy, whose reflection is the model's).
        /// </summary>
        [Fact]
        public void EveryCallbackOfTheRibbonIsAPublicMethodOfItsViewModel()
        {
            var ribbon = XDocument.Parse(new EasyProjectsRibbonViewModel().GetCustomUI("Microsoft.Outlook.Explorer"));

            var callbacks = ribbon.Descendants().Attributes()
                .Where(a => a.Name.LocalName.StartsWith("get") || a.Name.LocalName.StartsWith("on"))
                .Select(a => a.Value).Distinct().ToList();

            Assert.Contains("SubmitToTimeSheet", callbacks);
            Assert.All(callbacks, name => Assert.NotEmpty(typeof(EasyProjectsRibbonViewModel).GetMember(name, MemberTypes.Method, BindingFlags.Public | BindingFlags.Instance)));
        }

        [Fact]
        public void TheStartsServicesAndViewModelsAllResolve()
        {
            StartAddin();

            // Every registration (all of a service's, not only its last), in a scope with the saved
            // client settings, as the connection manager resolves the connection.
            var settings = _container.Resolve<ISettingsProvider>().LoadSettings<ClientSettings>();
            var scope = _container.BeginLifetimeScope(b => b.RegisterInstance(settings));
            var resolved = _container.ComponentRegistry.Registrations
                .SelectMany(r => r.Services).OfType<TypedService>().Select(s => s.ServiceType).Distinct()
                .SelectMany(type => ((System.Collections.IEnumerable)scope.Resolve(typeof(IEnumerable<>).MakeGenericType(type))).Cast<object>())
                .Select(instance => instance.GetType())
                .ToList();

            Assert.Contains(typeof(SyncManager), resolved);
            Assert.IsType<TimeTrackerHandler>(scope.Resolve<IEntryService>());
        }

        [Fact]
        public async Task AfterAppInitializedTheFirstSyncFillsTheStore()
        {
            StartAddin();
            var aggregator = _container.Resolve<IEventAggregator>();
            var progress = new ProgressListener(_progress);
            aggregator.Subscribe(progress);
            await _addin.PublishAppInitialized(_container);

            Assert.Equal("ann", ((Evtalix.Model.AccountInfo)(await _initialized.Published.Task).AccountInfo).CurrentUser.Login);
            Assert.Same(progress.Done.Task, await Task.WhenAny(progress.Done.Task, Task.Delay(TimeSpan.FromMinutes(2))));
            Assert.Equal(5, Root.Items<TaskItem>("My Work").Count);
            Assert.Equal(new[] { "Harbour Office", "Riverside Flats" }, Root.Children("Projects"));
        }

        /// <summary>
        /// Opening a synced task of the add-in starts its timer in the time tracker
        /// (TimeTrackerHandler with the add-in's TaskAdapterEntryKeyProvider) when time tracking is
        /// on, as the time tracking settings tab sets it, and none when it is off.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task OpeningASyncedTaskStartsItsTimerOnlyWhenTimeTrackingIsOn(bool on)
        {
            StartAddin();
            await Sync();
            _container.Resolve<ISettingsProvider>().UpdateSettings<TimeTrackingSettings>(x => x.IsEnabled = on);

            Root.Items<TaskItem>("My Work").Single(t => t.Subject == "Clear the yard").Display();

            var store = _container.Resolve<TimeTrackerStore>();
            for (var i = 0; i < 50 && store.GetActiveEntries().Count == 0; i++)
                await Task.Delay(100);
            Assert.Equal(on ? new[] { "Activity Clear the yard" } : new string[0], store.GetActiveEntries().Select(e => $"{e.EntryType} {e.Subject}"));
        }
    }
}
