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
using Evtalix.Framework.Core;
using Evtalix.Framework.Events;
using Evtalix.EasyProjects.Ui.Settings;
using Evtalix.Framework.Infrastructure;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Events;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook;
using Evtalix.Office.Outlook.Addin;
using Evtalix.Office.Outlook.Addin.EasyProjects;
using Evtalix.Office.Outlook.Sync;
using Evtalix.Office.Outlook.Ui;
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
            public readonly List<object> Dialogs = new List<object>();

            public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
            {
                Dialogs.Add(rootModel);
                return true;
            }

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

        private class TrialRequestListener : IHandle<OpenGetTrialActiovationRequest>
        {
            public int Requests;

            public void Handle(OpenGetTrialActiovationRequest message) => Requests++;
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
        /// On the first start of an unlicensed copy (the licence server refuses) the trial module
        /// asks once whether to get a free trial and, on yes, asks for the trial page; the next
        /// start asks nothing. (OutlookConnection's handler stops the delivery of AppInitialized
        /// here, see SubscribeFirst: the module is handed it as the aggregator hands it.)
        /// </summary>
        [Fact]
        public void OnTheFirstStartTheUnlicensedCopyIsOfferedATrialOnce()
        {
            StartAddin();
            var windows = (Windows)_container.Resolve<IWindowManager>();
            // Registered to start with the container only (AutoActivate), not as itself.
            var trial = (GetTrialModule)_container.ResolveComponent(
                _container.ComponentRegistry.Registrations.Single(r => r.Activator.LimitType == typeof(GetTrialModule)), new Parameter[0]);
            var requests = new TrialRequestListener();
            _container.Resolve<IEventAggregator>().Subscribe(requests);

            trial.Handle(new AppInitialized());
            trial.Handle(new AppInitialized());

            Assert.Single(windows.Dialogs.OfType<ConfirmationBoxViewModel>());
            Assert.Equal(1, requests.Requests);
            Assert.True(_container.Resolve<ISettingsProvider>().LoadSettings<CommonSettings>().IsTrialActivationDisplayed);
            Assert.True(_container.Resolve<Evtalix.Framework.Common.ILicenseService>().License.IsReadOnly);
        }

        private class PageListener : IHandle<ShowPageEvent>
        {
            public readonly List<ProductLinks> Links = new List<ProductLinks>();

            public void Handle(ShowPageEvent message) => Links.Add(message.Link);
        }

        /// <summary>
        /// The ribbon's Knowledge Base button asks for a page the add-in's product info has.
        /// </summary>
        [Fact]
        public void TheKnowledgeBaseButtonAsksForAPageOfTheProduct()
        {
            StartAddin();
            var ribbon = _container.Resolve<EasyProjectsRibbonViewModel>();
            var pages = new PageListener();
            ribbon.EventAggregator = new EventAggregator();
            ribbon.EventAggregator.Subscribe(pages);

            // By name, as Office calls it (the ribbon's IRibbonControl is an embedded interop type).
            typeof(EasyProjectsRibbonViewModel).GetMethod("KnowledgeBase").Invoke(ribbon, new object[] { null });

            Assert.Contains(pages.Links.Single(), _container.Resolve<IProductInfo>().Links.Keys);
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
            Assert.Equal(on ? new[] { "Activity Clear the yard 103" } : new string[0], store.GetActiveEntries().Select(e => $"{e.EntryType} {e.Subject} {e.ActivityId}"));
        }
    }
}
