/*
 * Tests of the add-in's sync, run against a test server and an Outlook session, that check either
 * the folders and items of the add-in's store or the records left on the server. Each test calls
 * Start, sometimes with extra container registrations, then triggers one or more syncs and asserts
 * on the folders reached through Root. Some tests reach non-public members of SyncManager by
 * reflection through Internal. They use these to fire the timer handler, start runs directly or
 * await the current sync task. TestSyncService puts a test delegate in place of a quick-sync
 * service, so a run can be held open on a TaskCompletionSource and its cancellation and ordering
 * observed.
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
using Evtalix.Office.Common;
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
    /// The add-in's sync into its Outlook store.
    /// </summary>
    public class OutlookSyncTests : OutlookTestsBase
    {
        /// <summary>
        /// One sync must give seven root folders in name order, the two project folders under
        /// Projects and five tasks in My Work, each with the add-in's task message class.
        /// </summary>
        [Fact]
        public async Task ASyncRequestFillsTheStoreWithTheProjectFoldersAndTheUsersOpenTasks()
        {
            Start();

            await Sync();

            var root = Root;
            Assert.Equal(new[] { "Calendar", "Contacts", "Customers", "Deleted Items", "Inbox", "My Work", "Projects" }, root.Children());
            Assert.Equal(new[] { "Harbour Office", "Riverside Flats" }, root.Children("Projects"));

            // Sorting by the Task Id property fixes the order, so index 0 is task 101 and the
            // subjects line up with the expected list.
            var myWork = root.Items<TaskItem>("My Work").OrderBy(t => Property(t, "Task Id")).ToList();
            Assert.Equal(new[] { "Survey the site", "Order steel", "Clear the yard", "Pour foundations", "Fit the windows" }, myWork.Select(t => t.Subject));
            Assert.All(myWork, t => Assert.Equal("IPM.Task.EasyProjects", t.MessageClass));
            var survey = myWork[0];
            // The conversions compare the untyped property values as numbers, whatever numeric
            // type the store hands back.
            Assert.Equal(101, Convert.ToInt32(Property(survey, "Task Id")));
            Assert.Equal("Harbour Office", Property(survey, "Project"));
            Assert.Equal(6m, Convert.ToDecimal(Property(survey, "Hours Left")));
            Assert.Equal("Riverside Flats", Property(myWork[1], "Project"));
        }

        /// <summary>
        /// The quick sync timer's tick (every QuickSyncEvery) syncs when no sync has run since the
        /// start, as after a start that needs no full re-sync.
        /// </summary>
        [Fact]
        public async Task TheQuickSyncTimersTickSyncsWhenNoSyncRanBefore()
        {
            Start();
            var manager = _container.Resolve<SyncManager>();

            // The private timer handler is looked up by name and invoked with no arguments. Its
            // result is cast to Task and awaited, so the count below is read only after that sync
            // has finished.
            await (Task)typeof(SyncManager).GetMethod("SyncTimerOnElapsed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(manager, null);

            // Five is the same task count that a full sync produces in the first test.
            Assert.Equal(5, Root.Items<TaskItem>("My Work").Count);
        }

        /// <summary>A sync service whose sync is the test's, to hold a run or see that it ran.</summary>
        private class TestSyncService : IQuickSyncService
        {
            /// <summary>
            /// Each call to Sync passes its cancellation token to this delegate, so the test
            /// decides whether a run waits, finishes at once or watches for cancellation.
            /// </summary>
            private readonly Func<System.Threading.CancellationToken, Task> _sync;
            public TestSyncService(SyncFrequency frequency, Func<System.Threading.CancellationToken, Task> sync)
            {
                Frequency = frequency;
                _sync = sync;
            }

            /// <summary>
            /// The other interface members are fixed: the service is always enabled, has order 0,
            /// and returns null for AddinSettings.
            /// </summary>
            public ISettingsProvider SettingsProvider { get; set; }
            public OutlookConnection _outlookConnection { get; set; }
            public AddinSettings AddinSettings => null;
            public Task Sync(System.Threading.CancellationToken ts) => _sync(ts);
            public bool IsEnabled => true;
            public string Name => "Test";
            public SyncFrequency Frequency { get; }
            public int Order => 0;
        }

        /// <summary>Calls or reads an internal member of the sync manager.</summary>
        private static object Internal(SyncManager manager, string name, params object[] args)
        {
            // A field of that name is read first. If GetField finds none, or the field holds null,
            // the ?? falls through to invoking a method of that name with args.
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            return typeof(SyncManager).GetField(name, flags)?.GetValue(manager) ?? typeof(SyncManager).GetMethod(name, flags).Invoke(manager, args);
        }

        /// <summary>
        /// A sync started while another runs cancels it and begins only once the cancelled run has
        /// ended; until then the cancelled run's task is not complete.
        /// </summary>
        [Fact]
        public async Task ASyncStartedWhileAnotherRunsBeginsAfterTheCancelledRunEnds()
        {
            Start();
            var manager = _container.Resolve<SyncManager>();
            var began = new TaskCompletionSource<bool>();
            var release = new TaskCompletionSource<bool>();
            bool firstEnded = false, secondSawItEnded = false;
            Func<System.Threading.CancellationToken, Task> first = async ts => { began.SetResult(true); await release.Task; firstEnded = true; };
            Func<System.Threading.CancellationToken, Task> second = ts => { secondSawItEnded = firstEnded; return Task.CompletedTask; };

            // The first run is started directly. Awaiting began makes sure it is inside its
            // delegate before the second StartSync, so the two runs really overlap.
            var firstRun = (Task)Internal(manager, "StartSync", null, first, null, null, true);
            await began.Task;
            var secondRun = (Task)Internal(manager, "StartSync", null, second, null, null, true);

            // The first delegate never looks at its token and still waits on release, so its task
            // cannot have completed yet.
            Assert.False(firstRun.IsCompleted);
            // Releasing the first run lets it set firstEnded. The second delegate copies that flag
            // when it runs, so a true value shows it started only after the first had ended.
            release.SetResult(true);
            await secondRun;
            Assert.True(secondSawItEnded);
        }

        /// <summary>
        /// Quick sync turned off in the settings while a timer-driven sync runs stays off: the timer
        /// is not enabled again when that run ends.
        /// </summary>
        [Fact]
        public async Task QuickSyncTurnedOffDuringATimedSyncStaysOff()
        {
            // entered signals that the service is inside a timer-driven run, and release holds
            // that run open until the setting has been changed.
            var entered = new TaskCompletionSource<bool>();
            var release = new TaskCompletionSource<bool>();
            // TrySetResult is used because the timer can start further runs, and a second
            // SetResult on the same source would throw.
            Start(builder => builder.RegisterInstance(new TestSyncService(SyncFrequency.Everytime, async ts => { entered.TrySetResult(true); await release.Task; })).As<IQuickSyncService>());
            var manager = _container.Resolve<SyncManager>();
            var timer = (System.Timers.Timer)Internal(manager, "_syncTimer");

            // A 1 ms interval makes the timer fire almost at once instead of waiting a full
            // quick-sync period.
            timer.Interval = 1;
            await entered.Task;
            // The setting is turned off while the run is still held, which is the situation the
            // test guards.
            _container.Resolve<ISettingsProvider>().UpdateSettings<AddinSettings>(s => s.IsQuickSyncEnabled = false);
            release.SetResult(true);
            // Awaiting the manager's _syncTask field waits for the held run itself to finish after
            // release.
            await (Task)Internal(manager, "_syncTask");
            // The run's continuation that sets the timer again follows it at once.
            await Task.Delay(200);

            Assert.False(timer.Enabled);
        }

        /// <summary>
        /// A sync request, or a change of the setting to sync queries, made while a sync runs
        /// cancels that run and syncs with every service, the ones synced only every fifth run
        /// (SyncFrequency.Sometime) too.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task ASyncRequestedDuringASyncSyncsTheLessFrequentServicesToo(bool bySyncQueries)
        {
            // held completes when the first run reaches the service. secondRun completes when a
            // later run reaches it. sometimeSynced records whether the less frequent service ran.
            var held = new TaskCompletionSource<bool>();
            var secondRun = new TaskCompletionSource<bool>();
            var sometimeSynced = false;
            Start(builder =>
            {
                // Holds the first run until the request cancels it.
                builder.RegisterInstance(new TestSyncService(SyncFrequency.Everytime, ts =>
                {
                    // The token registration completes cancelled, so the first run's task lasts
                    // exactly until its token is cancelled.
                    var cancelled = new TaskCompletionSource<bool>();
                    ts.Register(() => cancelled.SetResult(true));
                    // Only the first call wins TrySetResult on held and returns the pending task.
                    // Every later call signals secondRun and completes at once.
                    if (held.TrySetResult(true)) return cancelled.Task;
                    secondRun.TrySetResult(true);
                    return Task.CompletedTask;
                })).As<IQuickSyncService>();
                builder.RegisterInstance(new TestSyncService(SyncFrequency.Sometime, ts => { sometimeSynced = true; return Task.CompletedTask; })).As<IQuickSyncService>();
            });
            var manager = _container.Resolve<SyncManager>();

            // The timer handler is called without awaiting it, and awaiting held then confirms
            // that the first run is blocked inside the service.
            Internal(manager, "SyncTimerOnElapsed");
            await held.Task;
            // The two theory cases differ only in the trigger: a change to the sync-queries
            // setting, or a published SyncRequest.
            if (bySyncQueries)
                _container.Resolve<ISettingsProvider>().UpdateSettings<AddinSettings>(s => s.IsSyncQueries = true);
            else
                _container.Resolve<IEventAggregator>().PublishOnCurrentThread(new SyncRequest());
            // The two-minute delay bounds the wait, so a second run that never starts fails the
            // test instead of hanging it; Assert.Same checks which task finished first.
            Assert.Same(secondRun.Task, await Task.WhenAny(secondRun.Task, Task.Delay(TimeSpan.FromMinutes(2))));
            // Waiting for the whole second run to end makes sure the less frequent service has had
            // its turn before the flag is checked.
            await (Task)Internal(manager, "_syncTask");

            Assert.True(sometimeSynced);
        }

        /// <summary>
        /// Task 103 is renamed and given one hour left on the server, and task 105 is deleted
        /// there, between two syncs.
        /// </summary>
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
            // Task 105 is the one whose subject is the windows task under the second project, so
            // it must also be gone from that project folder.
            Assert.DoesNotContain(Root.Items<TaskItem>("Projects", "Riverside Flats"), t => t.Subject == "Fit the windows");
            // The Projects lookup must show the new name for 103 and no 105 either, so both the My
            // Work and project views follow the server.
            var projects = Root.Items<TaskItem>("Projects");
            Assert.Equal("Clear the north yard", projects.Single(t => Convert.ToInt32(Property(t, "Task Id")) == 103).Subject);
            Assert.DoesNotContain(projects, t => Convert.ToInt32(Property(t, "Task Id")) == 105);
        }

        /// <summary>
        /// After one sync, users appear as contacts with the user message class, the customer
        /// appears as a single customer contact, and two messages appear as posts in Inbox.
        /// </summary>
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
            // Each post is matched both by a phrase in its body and by the subject of the task it
            // belongs to.
            Assert.Contains(posts, p => p.HTMLBody.Contains("Tide tables attached.") && p.TaskSubject == "Survey the site");
            Assert.Contains(posts, p => p.HTMLBody.Contains("The skip comes on Friday.") && p.TaskSubject == "Clear the yard");
        }

        /// <summary>
        /// The store maintenance in the order a user meets it when views look wrong: My Work's views
        /// deleted, Reset Views, then Reset Store, whose full re-sync fills the new store. The
        /// handler of StoreReCreated that UseConnectorUiEvents registers (AddinSolutionModule) opens
        /// the new store, which saves the add-in settings, while the re-sync saves its reset dates.
        /// </summary>
        [Fact]
        public async Task AResetRecreatesTheStoreAndSyncsItAgain()
        {
            // The module is auto-activated as a single instance so that its handlers exist without
            // being resolved, and the typed provider supplies OutlookUiSettings.
            Start(builder =>
            {
                builder.RegisterType<AddinSolutionModule>().AutoActivate().SingleInstance();
                builder.RegisterType<EvtalixTypedSettingsProvider<OutlookUiSettings>>().As<ISettingsProvider<OutlookUiSettings>>();
            });
            // Code that resolves services through Caliburn's static IoC locator is pointed at this
            // test's container.
            IoC.GetInstance = (type, key) => _container.Resolve(type);
            await Sync();
            // The rename between two syncs lets the final check show that the re-created store
            // holds the server's current name for task 103.
            await Send(new HttpMethod("PUT"), "activities/103", "{\"Name\": \"Clear the north yard\"}");
            await Sync();
            var connection = _container.Resolve<OutlookConnection>();
            // The old store id is kept so the test can show that a different store replaces it and
            // that the old one leaves the session.
            var oldStore = connection.Store.StoreId;
            var views = Root.Folder("My Work").Views;
            // Deleting both views and then handling ResetFolderViewsRequest checks that the reset
            // puts a deleted view back.
            views["Activities"].Delete();
            views["Activities Detailed"].Delete();
            connection.Handle(new ResetFolderViewsRequest());
            Assert.NotNull(views["Activities Detailed"]);

            // The listener's Done task marks the end of the re-sync, and the wait on it is bounded
            // by two minutes.
            var listener = new ProgressListener(_progress);
            _container.Resolve<IEventAggregator>().Subscribe(listener);
            connection.Handle(new ResetStoreRequest());
            Assert.Same(listener.Done.Task, await Task.WhenAny(listener.Done.Task, Task.Delay(TimeSpan.FromMinutes(2))));

            Assert.NotEqual(oldStore, connection.Store.StoreId);
            Assert.DoesNotContain(_outlook.Session.Stores.Cast<Store>(), s => s.StoreID == oldStore);
            // The new store must hold the same contents a first sync gives: five tasks, both
            // project folders, the renamed task and two posts.
            Assert.Equal(5, Root.Items<TaskItem>("My Work").Count);
            Assert.Equal(new[] { "Harbour Office", "Riverside Flats" }, Root.Children("Projects"));
            Assert.Equal("Clear the north yard", Root.Items<TaskItem>("Projects", "Harbour Office").Single(t => Convert.ToInt32(Property(t, "Task Id")) == 103).Subject);
            Assert.Equal(2, Root.Items<PostItem>("Inbox").Count);
        }
        [Fact]
        public async Task AnAppointmentInASyncedCalendarBecomesAnActivityWithItsTimeLog()
        {
            Start();
            var calendar = _outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
            // Calendar sync is enabled with time-entry posting, and the default calendar is mapped
            // to project 1.
            _container.Resolve<ISettingsProvider>().UpdateSettings<CalendarSyncSettings>(s =>
            {
                s.EnableSync = true;
                s.PostTimeEntries = true;
                s.SyncFolders = new List<CalendarSyncItem> { new CalendarSyncItem { FolderEntryID = calendar.EntryID, ProjectId = 1 } };
            });
            var meeting = (AppointmentItem)calendar.Items.Add(OlItemType.olAppointmentItem);
            meeting.Subject = "Quay inspection";
            // The appointment runs from 9:00 to 11:00 yesterday, so its time log should last 2
            // hours.
            meeting.Start = DateTime.Today.AddDays(-1).AddHours(9);
            meeting.End = meeting.Start.AddHours(2);
            meeting.Save();

            await Sync();

            using (var client = new HttpClient())
            {
                // The server is queried directly with a Basic header, which is the base64 of a
                // user:password pair.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("ann:tide-2024")));
                var activities = JArray.Parse(await client.GetStringAsync(_server + "/rest/v1/activities"));
                // StartsWith lets the activity name carry text after the appointment subject.
                var activity = activities.Single(a => ((string)a["Name"]).StartsWith("Quay inspection"));
                Assert.Equal(1, (int)activity["ProjectID"]);
                var logs = JArray.Parse(await client.GetStringAsync(_server + "/rest/v1/timelogs"));
                // The time log is found through the created activity's TaskID, and its duration
                // must match the appointment's two hours.
                var log = logs.Single(l => (int)l["TaskID"] == (int)activity["TaskID"]);
                Assert.Equal(2m, (decimal)log["Duration"]);
                Assert.Equal(1, (int)log["UserID"]);
            }
        }

        /// <summary>
        /// An exported appointment's times go to the activity's Start Time and End Time fields,
        /// the fields the store's calendar reads them from.
        /// </summary>
        [Fact]
        public async Task AnExportedAppointmentsTimesGoToTheActivitysTimeFields()
        {
            Start();
            // Start Time and End Time custom fields are created first, and every activity is then
            // listed with no values for them.
            await Send(HttpMethod.Post, "inner/customfields", "{\"FieldName\": \"StartTime\", \"DisplayName\": \"Start Time\", \"FieldDataTypeID\": 0, \"EntityID\": 8}");
            await Send(HttpMethod.Post, "inner/customfields", "{\"FieldName\": \"EndTime\", \"DisplayName\": \"End Time\", \"FieldDataTypeID\": 0, \"EntityID\": 8}");
            foreach (var id in new[] { 101, 102, 103, 104, 105 })
                await Send(new HttpMethod("PUT"), $"activities/{id}", "{\"CustomFields\": []}");
            var calendar = _outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
            _container.Resolve<ISettingsProvider>().UpdateSettings<CalendarSyncSettings>(s =>
            {
                s.EnableSync = true;
                s.SyncFolders = new List<CalendarSyncItem> { new CalendarSyncItem { FolderEntryID = calendar.EntryID, ProjectId = 1 } };
            });
            var meeting = (AppointmentItem)calendar.Items.Add(OlItemType.olAppointmentItem);
            meeting.Subject = "Quay inspection";
            // Tomorrow from 9:00 to 11:00 should be exported as the values 09:00 and 11:00.
            meeting.Start = DateTime.Today.AddDays(1).AddHours(9);
            meeting.End = meeting.Start.AddHours(2);
            meeting.Save();

            await Sync();

            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("ann:tide-2024")));
                var activity = JArray.Parse(await client.GetStringAsync(_server + "/rest/v1/activities")).Single(a => ((string)a["Name"]).StartsWith("Quay inspection"));
                // Sorting by FieldID expects Start Time, which is created first, to come before
                // End Time.
                Assert.Equal(new[] { "09:00", "11:00" }, activity["CustomFields"].OrderBy(f => (int)f["Field"]["FieldID"]).Select(f => (string)f["Value"]));
            }
        }

        /// <summary>
        /// An activity of a project whose tasks go to a synced calendar stays out of My Work; with
        /// calendar sync turned off, its next sync files it there again.
        /// </summary>
        [Fact]
        public async Task TurningCalendarSyncOffBringsItsProjectsTasksBackToMyWork()
        {
            Start();
            var settings = _container.Resolve<ISettingsProvider>();
            var calendar = _outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
            // While calendar sync maps project 1, that project's task 103 must be kept out of My
            // Work.
            settings.UpdateSettings<CalendarSyncSettings>(s =>
            {
                s.EnableSync = true;
                s.SyncFolders = new List<CalendarSyncItem> { new CalendarSyncItem { FolderEntryID = calendar.EntryID, ProjectId = 1 } };
            });
            await Sync();
            Assert.DoesNotContain(Root.Items<TaskItem>("My Work"), t => Convert.ToInt32(Property(t, "Task Id")) == 103);

            settings.UpdateSettings<CalendarSyncSettings>(s => s.EnableSync = false);
            // Changing task 103 on the server gives the next sync a change of that task to pull,
            // not only the local setting change.
            await Send(new HttpMethod("PUT"), "activities/103", "{\"HoursLeft\": 1.0}");
            await Sync();

            Assert.Contains(Root.Items<TaskItem>("My Work"), t => Convert.ToInt32(Property(t, "Task Id")) == 103);
        }

        /// <summary>
        /// An activity with dates becomes an appointment in the store's calendar, its end timed by
        /// the End Time field. An end date before the start gives the day after the start, at that
        /// time.
        /// </summary>
        [Fact]
        public async Task AnActivityEndingBeforeItStartsGetsAnAppointmentEndingAfterItsStart()
        {
            Start();
            // Only an End Time field is created, and the other four activities are listed with no
            // custom values.
            await Send(HttpMethod.Post, "inner/customfields", "{\"FieldName\": \"EndTime\", \"DisplayName\": \"End Time\", \"FieldDataTypeID\": 0, \"EntityID\": 8}");
            // The server lists each task's values of the custom fields: none for the others.
            foreach (var id in new[] { 101, 102, 104, 105 })
                await Send(new HttpMethod("PUT"), $"activities/{id}", "{\"CustomFields\": []}");
            // Task 103 starts at 10:00, its end date falls one day before its start date, and
            // field 1 carries 17:00.
            await Send(new HttpMethod("PUT"), "activities/103",
                "{\"StartDate\": \"2024-05-03T10:00:00\", \"EndDate\": \"2024-05-02T00:00:00\", \"CustomFields\": [{\"Field\": {\"FieldID\": 1}, \"Value\": \"17:00\"}]}");

            await Sync();

            // Single requires task 103 to be the only activity that becomes an appointment here.
            var appointment = Root.Items<AppointmentItem>("Calendar").Single();
            Assert.Equal(new DateTime(2024, 5, 3, 10, 0, 0), appointment.Start);
            // The end moves to the day after the start at 17:00; the earlier end date is not used.
            Assert.Equal(new DateTime(2024, 5, 4, 17, 0, 0), appointment.End);
        }

        /// <summary>
        /// A project created through the connection as the project details window creates it
        /// (LoadDefaultNewProject, CreateThisProject) gets its folder under Projects
        /// (ProjectCreatedEvent, handled by OutlookConnection).
        /// </summary>
        [Fact]
        public async Task AProjectCreatedThroughTheConnectionGetsItsFolderUnderProjects()
        {
            Start();
            await Sync();
            // The connection is awaited from a resolved Task<IConnection>, and its Ui builds a
            // default new project whose name is then set.
            var details = await (await _container.Resolve<Task<IConnection>>()).Ui.LoadDefaultNewProject();
            details.Project.Name = "Quay Walls";

            await details.CreateThisProject();

            // The new folder appears between the two existing project folders in name order.
            Assert.Equal(new[] { "Harbour Office", "Quay Walls", "Riverside Flats" }, Root.Children("Projects"));
        }
    }
}
