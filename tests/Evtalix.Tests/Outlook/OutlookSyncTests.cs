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
    /// The add-in's sync into its Outlook store, with the container built as the add-in builds it
    /// (the framework module, the settings, UseEpService, the sync extensions and the importers its
    /// module registers) against the Outlook stand-in and the Easy Projects server stand-in seeded
    /// from seed.json: Ann has five open activities in two projects.
    /// </summary>
    public class OutlookSyncTests : IDisposable
    {
        private readonly string _appData = Path.Combine(Path.GetTempPath(), "evtalix-tests-" + Guid.NewGuid().ToString("N"));
        private readonly ApplicationClass _outlook = new ApplicationClass("Outlook", "Ann Hale", "ann@harbour.example");
        private readonly List<SyncServiceProgressInfo> _progress = new List<SyncServiceProgressInfo>();
        private IContainer _container;
        private string _server;

        /// <summary>The product names the add-in's product info gives (010, 011).</summary>
        private class AddinProductInfo : ProductInfo
        {
            public AddinProductInfo()
            {
                Product = LicenseProduct.OutlookAddin;
                ProductName = "Easy Projects for Outlook";
                StoreDisplayName = "EasyProjects";
                ViewNameSimple = "Activities";
                ViewNameDetailed = "Activities Detailed";
            }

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

        private class ProgressListener : IHandle<SyncServiceProgressInfo>
        {
            private readonly List<SyncServiceProgressInfo> _seen;
            public ProgressListener(List<SyncServiceProgressInfo> seen) => _seen = seen;
            public TaskCompletionSource<bool> Done = new TaskCompletionSource<bool>();

            public void Handle(SyncServiceProgressInfo message)
            {
                lock (_seen) _seen.Add(message);
                if (message.Completed) Done.TrySetResult(true);
            }
        }

        public void Dispose()
        {
            _container?.Dispose();
            if (Directory.Exists(_appData)) Directory.Delete(_appData, true);
        }

        private IContainer Start()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_appData, "local"));
            // The inbox's first sync reads the messages of the last six months: the seed's are dated
            // one and two days ago.
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Outlook", "seed.json")));
            foreach (var message in seed["messages"])
                message["PostDate"] = DateTime.Today.AddDays(-(int)message["MessageID"]).ToString("s");
            var file = Path.Combine(_appData, "seed.json");
            Directory.CreateDirectory(_appData);
            File.WriteAllText(file, seed.ToString());
            _server = EasyProjectsServer.Program.Start(file);

            var builder = new ContainerBuilder();
            builder.RegisterInstance(new EventAggregator()).As<IEventAggregator>();
            builder.RegisterModule<EventAggregationAutoSubscriptionModule>();
            builder.RegisterInstance(new AddinProductInfo()).As<IProductInfo>();
            builder.UseJsonSettingsProvider();
            builder.RegisterInstance(new AppDataStorage(_appData)).As<ISettingsStorage>();
            builder.RegisterModule<FrameworkModule>();
            builder.RegisterInstance(CredentialCache.DefaultNetworkCredentials).As<ICredentials>().ExternallyOwned();
            builder.UseEpService();
            // As EasyProjectsUiModule, which registers views, does.
            builder.RegisterType<EvtalixTypedSettingsProvider<UiSettings>>().As<ISettingsProvider<UiSettings>>();

            // The running Outlook, as the add-in's start is to give it.
            builder.RegisterInstance(new OlApplicationWrapper(_outlook));
            builder.RegisterType<OutlookService>().SingleInstance();

            // UseOutlookConnection, less its settings tabs (their view is WPF).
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
            builder.RegisterType<OutlookStore>();
            builder.RegisterType<EvtalixTypedSettingsProvider<PanesSettings>>().As<ISettingsProvider<PanesSettings>>();
            builder.RegisterType<EvtalixTypedSettingsProvider<CalendarSyncSettings>>().As<ISettingsProvider<CalendarSyncSettings>>();

            builder.UseSync();
            builder.AddActivitiesSync();
            // The importers the add-in's module (010 EasyProjectsAddinModule) registers.
            foreach (var type in new[] { typeof(InboxByMessagesImportService), typeof(CustomerImportService), typeof(ContactsImportService), typeof(CalendarEventsSyncByAllService), typeof(CalendarExportService) })
                builder.RegisterType(type).AsImplementedInterfaces().PropertiesAutowired().SingleInstance();

            var settings = new JsonSettingsProviderSeed(_appData);
            settings.Write(_server);
            _container = builder.Build();
            return _container;
        }

        /// <summary>Saves Ann's sign-in before the container reads the settings.</summary>
        private class JsonSettingsProviderSeed
        {
            private readonly string _appData;
            public JsonSettingsProviderSeed(string appData) => _appData = appData;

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
                        s.EasyProjectsRoot = new Uri(server + "/");
                        s.UserName = "ann";
                        s.Password = "tide-2024";
                    });
            }
        }

        /// <summary>Publishes the request and waits until the sync it starts has finished.</summary>
        private async Task Sync(object request = null)
        {
            var listener = new ProgressListener(_progress);
            var aggregator = _container.Resolve<IEventAggregator>();
            aggregator.Subscribe(listener);
            aggregator.PublishOnCurrentThread(request ?? new SyncRequest());
            var done = await Task.WhenAny(listener.Done.Task, Task.Delay(TimeSpan.FromMinutes(2)));
            Assert.Same(listener.Done.Task, done);
        }

        private RootFolderView Root => new RootFolderView(_container.Resolve<OutlookConnection>().Store);

        /// <summary>The add-in's folders as the Outlook stand-in holds them.</summary>
        private class RootFolderView
        {
            private readonly OutlookStore _store;
            public RootFolderView(OutlookStore store) => _store = store;

            public MAPIFolder Folder(params string[] path)
            {
                var folder = OlApplicationWrapper.Instance.GetFolder(_store.RootFolder);
                foreach (var name in path)
                    folder = folder.Folders.Cast<MAPIFolder>().Single(f => f.Name == name);
                return folder;
            }

            public List<T> Items<T>(params string[] path) => Folder(path).Items.Cast<object>().OfType<T>().ToList();

            public IEnumerable<string> Children(params string[] path) => Folder(path).Folders.Cast<MAPIFolder>().Select(f => f.Name).OrderBy(n => n);
        }

        private static object Property(TaskItem task, string name) => task.UserProperties.Find(name, true)?.Value;

        private async Task Send(HttpMethod method, string path, string json = null)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("ann:tide-2024")));
                var request = new HttpRequestMessage(method, _server + "/rest/v1/" + path);
                if (json != null) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                (await client.SendAsync(request)).EnsureSuccessStatusCode();
            }
        }

        [Fact]
        public async Task ASyncRequestFillsTheStoreWithTheProjectFoldersAndTheUsersOpenTasks()
        {
            Start();

            await Sync();

            var root = Root;
            Assert.Equal(new[] { "Calendar", "Contacts", "Customers", "Deleted Items", "Inbox", "My Work", "Projects" }, root.Children());
            Assert.Equal(new[] { "Harbour Office", "Riverside Flats" }, root.Children("Projects"));

            var myWork = root.Items<TaskItem>("My Work").OrderBy(t => Property(t, "Task Id")).ToList();
            Assert.Equal(new[] { "Survey the site", "Order steel", "Clear the yard", "Pour foundations", "Fit the windows" }, myWork.Select(t => t.Subject));
            Assert.All(myWork, t => Assert.Equal("IPM.Task.EasyProjects", t.MessageClass));
            var survey = myWork[0];
            Assert.Equal(101, Convert.ToInt32(Property(survey, "Task Id")));
            Assert.Equal("Harbour Office", Property(survey, "Project"));
            Assert.Equal(6m, Convert.ToDecimal(Property(survey, "Hours Left")));
            Assert.Equal("Riverside Flats", Property(myWork[1], "Project"));
        }
        [Fact]
        public async Task TheNextSyncChangesATaskChangedOnTheServerAndRemovesOneDeletedThere()
        {
            Start();
            await Sync();

            await Send(new HttpMethod("PUT"), "activities/103", "{\"Name\": \"Clear the north yard\", \"HoursLeft\": 1.0}");
            await Send(HttpMethod.Delete, "activities/105");
            await Sync();

            var myWork = Root.Items<TaskItem>("My Work");
            var yard = myWork.Single(t => Convert.ToInt32(Property(t, "Task Id")) == 103);
            Assert.Equal("Clear the north yard", yard.Subject);
            Assert.Equal(1m, Convert.ToDecimal(Property(yard, "Hours Left")));
            Assert.DoesNotContain(myWork, t => Convert.ToInt32(Property(t, "Task Id")) == 105);
            Assert.DoesNotContain(Root.Items<TaskItem>("Projects", "Riverside Flats"), t => t.Subject == "Fit the windows");
        }

        [Fact]
        public async Task UsersBecomeContactsTheCustomerACustomerItemAndMessagesPosts()
        {
            Start();

            await Sync();

            var contacts = Root.Items<ContactItem>("Contacts");
            Assert.Equal(new[] { "Ann Hale", "Bob Marsh" }, contacts.Select(c => c.FullName).OrderBy(n => n));
            Assert.All(contacts, c => Assert.Equal("IPM.Contact.EasyProjects.User", c.MessageClass));
            Assert.Equal("bob@harbour.example", contacts.Single(c => c.FullName == "Bob Marsh").Email1Address);

            var customer = Root.Items<ContactItem>("Customers").Single();
            Assert.Equal("IPM.Contact.EasyProjects.Customer", customer.MessageClass);
            Assert.Equal("Port Authority", customer.FullName);

            var posts = Root.Items<PostItem>("Inbox");
            Assert.Equal(2, posts.Count);
            Assert.All(posts, p => Assert.Equal("IPM.POST.EasyProjects", p.MessageClass));
            Assert.Contains(posts, p => p.HTMLBody.Contains("Tide tables attached.") && p.TaskSubject == "Survey the site");
            Assert.Contains(posts, p => p.HTMLBody.Contains("The skip comes on Friday.") && p.TaskSubject == "Clear the yard");
        }

        [Fact]
        public async Task AResetRecreatesTheStoreAndSyncsItAgain()
        {
            Start();
            await Sync();
            var connection = _container.Resolve<OutlookConnection>();
            var oldStore = connection.Store.StoreId;

            var listener = new ProgressListener(_progress);
            _container.Resolve<IEventAggregator>().Subscribe(listener);
            connection.Handle(new ResetStoreRequest());
            Assert.Same(listener.Done.Task, await Task.WhenAny(listener.Done.Task, Task.Delay(TimeSpan.FromMinutes(2))));

            Assert.NotEqual(oldStore, connection.Store.StoreId);
            Assert.DoesNotContain(_outlook.Session.Stores.Cast<Store>(), s => s.StoreID == oldStore);
            Assert.Equal(5, Root.Items<TaskItem>("My Work").Count);
            Assert.Equal(new[] { "Harbour Office", "Riverside Flats" }, Root.Children("Projects"));
        }
        [Fact]
        public async Task AnAppointmentInASyncedCalendarBecomesAnActivityWithItsTimeLog()
        {
            Start();
            var calendar = _outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
            _container.Resolve<ISettingsProvider>().UpdateSettings<CalendarSyncSettings>(s =>
            {
                s.EnableSync = true;
                s.PostTimeEntries = true;
                s.SyncFolders = new List<CalendarSyncItem> { new CalendarSyncItem { FolderEntryID = calendar.EntryID, ProjectId = 1 } };
            });
            var meeting = (AppointmentItem)calendar.Items.Add(OlItemType.olAppointmentItem);
            meeting.Subject = "Quay inspection";
            meeting.Start = DateTime.Today.AddDays(-1).AddHours(9);
            meeting.End = meeting.Start.AddHours(2);
            meeting.Save();

            await Sync();

            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("ann:tide-2024")));
                var activities = JArray.Parse(await client.GetStringAsync(_server + "/rest/v1/activities"));
                var activity = activities.Single(a => ((string)a["Name"]).StartsWith("Quay inspection"));
                Assert.Equal(1, (int)activity["ProjectID"]);
                var logs = JArray.Parse(await client.GetStringAsync(_server + "/rest/v1/timelogs"));
                var log = logs.Single(l => (int)l["TaskID"] == (int)activity["TaskID"]);
                Assert.Equal(2m, (decimal)log["Duration"]);
                Assert.Equal(1, (int)log["UserID"]);
            }
        }
    }
}
