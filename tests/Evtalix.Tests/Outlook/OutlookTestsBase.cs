/*
 * Builds an Autofac container for the Outlook add-in tests the way the add-in builds its own,
 * against the Easy Projects test server started from a seed file. Each instance works in its own
 * temporary app-data folder. Start runs StartServer first, so that _server is known, then
 * registers everything. It calls SaveSignIn to write Ann's ClientSettings into that folder before
 * Build, so the container reads them. Sync publishes a request and waits on a ProgressListener
 * that adds every progress message to the shared _progress list and completes on the first
 * Completed one. RootFolderView, Property and Send let tests read Outlook folders and items, and
 * change server data over REST. Dispose releases the container before deleting the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.EasyProjects.Ui.Settings;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using Evtalix.Framework.Ui;
using Evtalix.Office.Common.Services;
using Evtalix.Office.Outlook;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.OutlookIntegration;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Office.Outlook.Sync;
using Evtalix.Office.Outlook.Ui;
using Evtalix.Office.Outlook.ViewModels;
using Evtalix.Services;
using Evtalix.Services.EasyProjects;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Tests.Outlook
{
    /// <summary>
    /// The add-in in the Outlook stand-in, with the container built as the add-in builds it (the
    /// framework module, the settings, UseEpService, the sync extensions and the importers its
    /// module registers), against the Easy Projects server stand-in seeded from seed.json: Ann has
    /// five open activities in two projects.
    /// </summary>
    public abstract class OutlookTestsBase : IDisposable
    {
        /// <summary>
        /// One folder per instance, named with a Guid in "N" format (32 hex digits, no hyphens), so
        /// tests running side by side never share settings or seed files; Dispose deletes it with
        /// everything inside.
        /// </summary>
        protected readonly string _appData = Path.Combine(Path.GetTempPath(), "evtalix-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The Outlook application the tests run against, with Ann's profile name and address;
        /// Start hands it to the add-in through OlApplicationWrapper.
        /// </summary>
        protected readonly ApplicationClass _outlook = new ApplicationClass("Outlook", "Ann Hale", "ann@harbour.example");
        /// <summary>
        /// Every ProgressListener created by Sync appends to this same list and nothing clears it,
        /// so after several syncs it holds the messages of all of them in arrival order.
        /// </summary>
        protected readonly List<SyncServiceProgressInfo> _progress = new List<SyncServiceProgressInfo>();
        /// <summary>
        /// Null until Start runs, which is why Dispose uses a null check and why Sync and Root must
        /// only be used after Start.
        /// </summary>
        protected IContainer _container;
        /// <summary>
        /// Base address returned by the server's Start; SaveSignIn appends "/" to it for the saved
        /// root, and Send builds its REST URLs from it.
        /// </summary>
        protected string _server;

        /// <summary>The product names the add-in's product info gives.</summary>
        private class AddinProductInfo : ProductInfo
        {
            public AddinProductInfo()
            {
                Product = LicenseProduct.OutlookAddin;
                ProductName = "Easy Projects for Outlook";
                StoreDisplayName = "EasyProjects";
                ViewNameSimple = "Activities";
                ViewNameDetailed = "Activities Detailed";
                LicenseFilePath = "EvtalixSoftware/Tests/license.lic";
            }

            /// <summary>
            /// The message classes and user property names the add-in gives its Outlook items;
            /// Property looks user properties up by names such as these.
            /// </summary>
            public override string TaskMessageClass => "IPM.Task.EasyProjects";
            public override string TaskCalendarEventMessageClass => "IPM.Appointment.EasyProjects.Task";
            public override string CustomerMessageClass => "IPM.Contact.EasyProjects.Customer";
            public override string UserMessageClass => "IPM.Contact.EasyProjects.User";
            public override string PostMessageClass => "IPM.POST.EasyProjects";
            public override string CalendarEventMessageClass => "IPM.Appointment.EasyProjects.Calendar";
            public override string PropertyIDName => "Task Id";
            public override string PropertyTaskPriorityName => "Task Priority";
            public override string PropertyTaskStatusName => "Task Status";
            public override string PropertyTaskStatusIdName => "Task Status Id";
            public override string PropertyTaskTypeName => "Task Type";
            public override string PropertyTaskTypeIdName => "Task Type Id";
            public override string PropertyNullableDueDateName => "EP Due Date";
            public override string PropertyTaskVersion => "Version";
            public override string PropertyTaskBilled => "Billed";
            public override string PropertyTaskAssignee => "Assignee #";
            public override string PropertyMilestone => "Milestone";
            public override string PropertyTaskKey => "Task Key";
        }

        /// <summary>
        /// Forwards each SyncServiceProgressInfo published on the aggregator into the shared list,
        /// and signals Done when a message reports the sync as completed.
        /// </summary>
        protected class ProgressListener : IHandle<SyncServiceProgressInfo>
        {
            private readonly List<SyncServiceProgressInfo> _seen;
            public ProgressListener(List<SyncServiceProgressInfo> seen) => _seen = seen;
            /// <summary>
            /// TrySetResult is used below, so a second Completed message on an already finished
            /// listener is ignored instead of throwing.
            /// </summary>
            public TaskCompletionSource<bool> Done = new TaskCompletionSource<bool>();

            public void Handle(SyncServiceProgressInfo message)
            {
                // The list is shared by every listener, and messages can arrive while the test
                // reads it, so each add takes the list's lock.
                lock (_seen) _seen.Add(message);
                if (message.Completed) Done.TrySetResult(true);
            }
        }

        /// <summary>
        /// The container is disposed first so that its singletons release the settings files before
        /// the folder is removed recursively.
        /// </summary>
        public virtual void Dispose()
        {
            _container?.Dispose();
            if (Directory.Exists(_appData)) Directory.Delete(_appData, true);
        }

        /// <summary>
        /// The optional callback runs after all default registrations, so with Autofac's
        /// last-registration-wins rule a test can replace any of them.
        /// </summary>
        protected IContainer Start(Action<ContainerBuilder> more = null)
        {
            // The server must run before SaveSignIn below, which needs its address.
            StartServer();

            var builder = new ContainerBuilder();
            // A single aggregator instance, so Sync later resolves the same one the add-in's
            // services publish progress on.
            builder.RegisterInstance(new EventAggregator()).As<IEventAggregator>();
            builder.RegisterModule<EventAggregationAutoSubscriptionModule>();
            builder.RegisterInstance(new AddinProductInfo()).As<IProductInfo>();
            builder.UseJsonSettingsProvider();
            // The settings storage reads from the same per-test folder that SaveSignIn writes
            // Ann's sign-in into.
            builder.RegisterInstance(new AppDataStorage(_appData)).As<ISettingsStorage>();
            builder.RegisterModule<FrameworkModule>();
            // ExternallyOwned keeps the container's Dispose from disposing the process-wide
            // default credentials object.
            builder.RegisterInstance(CredentialCache.DefaultNetworkCredentials).As<ICredentials>().ExternallyOwned();
            builder.UseEpService();
            // As EasyProjectsUiModule, which registers views, does.
            builder.RegisterType<EvtalixTypedSettingsProvider<UiSettings>>().As<ISettingsProvider<UiSettings>>();

            // The running Outlook, as the add-in's start is to give it.
            builder.RegisterInstance(new OlApplicationWrapper(_outlook));
            // One OutlookService for the whole container, so every service resolving it shares it.
            builder.RegisterType<OutlookService>().SingleInstance();
            RegisterOutlookConnection(builder);

            builder.UseSync();
            builder.AddActivitiesSync();
            // The importers the add-in's module (EasyProjectsAddinModule) registers.
            foreach (var type in new[] { typeof(InboxByMessagesImportService), typeof(CustomerImportService), typeof(ContactsImportService), typeof(CalendarEventsSyncByAllService), typeof(CalendarExportService) })
                builder.RegisterType(type).AsImplementedInterfaces().PropertiesAutowired().SingleInstance();

            more?.Invoke(builder);

            // Must come before Build, so the settings the container loads already contain the
            // sign-in.
            SaveSignIn(_appData);
            _container = builder.Build();
            return _container;
        }

        /// <summary>Starts the server stand-in with the seed, the app-data folder pointed at the test's own.</summary>
        protected void StartServer()
        {
            // These process-wide variables point any XDG-based config and data lookup into the
            // test's folder, with data under its "local" subfolder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_appData, "local"));
            // The inbox's first sync reads the messages of the last six months: the seed's are dated
            // one and two days ago.
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Outlook", "seed.json")));
            // Each message's date becomes today minus its MessageID in days, in sortable "s"
            // format. For example, message 1 gets yesterday and message 2 gets the day before,
            // both inside the inbox's six-month window.
            foreach (var message in seed["messages"])
                message["PostDate"] = DateTime.Today.AddDays(-(int)message["MessageID"]).ToString("s");
            // The adjusted seed is written into the test folder, which is created first because
            // the server is given only a file path.
            var file = Path.Combine(_appData, "seed.json");
            Directory.CreateDirectory(_appData);
            File.WriteAllText(file, seed.ToString());
            // The server reads the rewritten seed and returns the base address the tests then use.
            _server = EasyProjectsServer.Program.Start(file);
        }

        /// <summary>
        /// What UseOutlookConnection registers, less its settings tabs and the linked-task pane's
        /// view (WPF).
        /// </summary>
        protected static void RegisterOutlookConnection(ContainerBuilder builder)
        {
            // One OutlookConnection per lifetime scope, reachable both as itself and as its
            // interfaces; Root resolves it from the root container, so all of a test's Root views
            // share one.
            builder.RegisterType<OutlookConnection>().AsImplementedInterfaces().AsSelf().InstancePerLifetimeScope();
            builder.RegisterType<TaskLocator>().InstancePerLifetimeScope();
            builder.RegisterType<TaskCalendarRepository>().InstancePerLifetimeScope();
            builder.RegisterType<TaskQueryRepository>().InstancePerLifetimeScope();
            builder.RegisterType<CalendarRepository>().InstancePerLifetimeScope();
            builder.RegisterType<ContactRepository>().InstancePerLifetimeScope();
            builder.RegisterType<CustomerRepository>().InstancePerLifetimeScope();
            builder.RegisterType<TaskRepository>().InstancePerLifetimeScope();
            builder.RegisterType<TaskWatchedRepository>().InstancePerLifetimeScope();
            builder.RegisterType<MessagesToPostRepository>().InstancePerLifetimeScope();
            builder.RegisterType<NewsToPostRepository>().InstancePerLifetimeScope();
            // OutlookStore has no scope, so each resolve creates a new one.
            builder.RegisterType<OutlookStore>();
            builder.RegisterType<EvtalixTypedSettingsProvider<PanesSettings>>().As<ISettingsProvider<PanesSettings>>();
            builder.RegisterType<EvtalixTypedSettingsProvider<CalendarSyncSettings>>().As<ISettingsProvider<CalendarSyncSettings>>();
        }

        /// <summary>Saves Ann's sign-in in the settings folder, before the container reads the settings.</summary>
        protected void SaveSignIn(string settingsFolder) => new JsonSettingsProviderSeed(settingsFolder).Write(_server);

        /// <summary>Saves Ann's sign-in before the container reads the settings.</summary>
        private class JsonSettingsProviderSeed
        {
            private readonly string _appData;
            public JsonSettingsProviderSeed(string appData) => _appData = appData;

            /// <summary>
            /// Builds a throwaway container holding only the settings services, with
            /// ProductInfo.Current rather than the add-in's product info, and disposes it after the
            /// update. This happens before the test's own container is built.
            /// </summary>
            public void Write(string server)
            {
                var builder = new ContainerBuilder();
                builder.RegisterInstance(new EventAggregator()).As<IEventAggregator>();
                builder.RegisterInstance(ProductInfo.Current).As<IProductInfo>();
                builder.UseJsonSettingsProvider();
                builder.RegisterInstance(new AppDataStorage(_appData)).As<ISettingsStorage>();
                using (var c = builder.Build())
                    c.Resolve<ISettingsProvider>().UpdateSettings<ClientSettings>(s =>
                    {
                        s.Service = ConnectTo.EasyProjects;
                        // The trailing slash makes relative paths combined with this Uri land
                        // under the server's address rather than replacing its last segment.
                        s.EasyProjectsRoot = new Uri(server + "/");
                        s.UserName = "ann";
                        s.Password = "tide-2024";
                    });
            }
        }

        /// <summary>Publishes the request and waits until the sync it starts has finished.</summary>
        protected async Task Sync(object request = null)
        {
            // A new listener per call gives each sync its own Done, while progress still goes into
            // the one shared list.
            var listener = new ProgressListener(_progress);
            var aggregator = _container.Resolve<IEventAggregator>();
            aggregator.Subscribe(listener);
            // With no request given, a plain SyncRequest is published; PublishOnCurrentThread
            // delivers it synchronously to the handlers.
            aggregator.PublishOnCurrentThread(request ?? new SyncRequest());
            // WhenAny returns whichever task finishes first. If the two-minute delay wins, the
            // assertion below fails the test instead of letting it hang.
            var done = await Task.WhenAny(listener.Done.Task, Task.Delay(TimeSpan.FromMinutes(2)));
            Assert.Same(listener.Done.Task, done);
        }

        /// <summary>
        /// Each read of Root builds a new view over the current OutlookConnection's store.
        /// </summary>
        protected RootFolderView Root => new RootFolderView(_container.Resolve<OutlookConnection>().Store);

        /// <summary>The add-in's folders as the Outlook stand-in holds them.</summary>
        protected class RootFolderView
        {
            private readonly OutlookStore _store;
            public RootFolderView(OutlookStore store) => _store = store;

            public MAPIFolder Folder(params string[] path)
            {
                // Starts at the store's root folder and walks down one name at a time. An empty
                // path returns the root itself; Single throws when a level has no child of that
                // name, or more than one.
                var folder = OlApplicationWrapper.Instance.GetFolder(_store.RootFolder);
                foreach (var name in path)
                    folder = folder.Folders.Cast<MAPIFolder>().Single(f => f.Name == name);
                return folder;
            }

            /// <summary>
            /// Items are cast to object first so that OfType can skip items of any other kind, such
            /// as mail in a task folder.
            /// </summary>
            public List<T> Items<T>(params string[] path) => Folder(path).Items.Cast<object>().OfType<T>().ToList();

            /// <summary>
            /// Names are sorted so assertions do not depend on the order in which the store lists
            /// its subfolders.
            /// </summary>
            public IEnumerable<string> Children(params string[] path) => Folder(path).Folders.Cast<MAPIFolder>().Select(f => f.Name).OrderBy(n => n);
        }

        /// <summary>
        /// Returns null when the item has no user property of that name, instead of throwing.
        /// </summary>
        protected static object Property(TaskItem task, string name) => task.UserProperties.Find(name, true)?.Value;

        /// <summary>
        /// Sends an authenticated request to the server's /rest/v1/ API with Basic credentials for
        /// Ann, adding a UTF-8 JSON body only when one is given. EnsureSuccessStatusCode throws on
        /// any non-2xx answer, which fails the calling test.
        /// </summary>
        protected async Task Send(HttpMethod method, string path, string json = null)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("ann:tide-2024")));
                var request = new HttpRequestMessage(method, _server + "/rest/v1/" + path);
                if (json != null) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                (await client.SendAsync(request)).EnsureSuccessStatusCode();
            }
        }
    }
}
