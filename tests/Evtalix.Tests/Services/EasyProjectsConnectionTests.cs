using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using Evtalix.Model;
using Evtalix.Services;
using Evtalix.Services.EasyProjects;
using Evtalix.Services.Exceptions;
using Newtonsoft.Json.Linq;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Tests.Services
{
    /// <summary>
    /// The connection as the add-in builds it (UseEpService on a container with the settings and
    /// framework services) against the Easy Projects server stand-in, seeded from seed.json.
    /// </summary>
    public class EasyProjectsConnectionTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own folder
        /// under the temp path and settings saved by one test never reach another.
        /// </summary>
        private readonly string _appData = Path.Combine(Path.GetTempPath(), "evtalix-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Stays null until Start runs, and Connection uses that to decide whether a server still
        /// has to be started.
        /// </summary>
        private IContainer _container;

        private class TestProductInfo : ProductInfo { }

        /// <summary>
        /// The null check covers tests that fail before Start. The folder only exists once
        /// something has been saved into it, hence the Exists check before the recursive delete.
        /// </summary>
        public void Dispose()
        {
            _container?.Dispose();
            if (Directory.Exists(_appData)) Directory.Delete(_appData, true);
        }

        /// <summary>Starts the server with the seed (changed by extend) and saves Ann's sign-in for it.</summary>
        private IContainer Start(Action<JObject> extend = null)
        {
            // The seed is read from the test output folder, so seed.json has to be copied next to
            // the test assembly under Services.
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Services", "seed.json")));
            // extend changes the parsed JObject in place before it is written out. This is how
            // single tests add rows or alter seeded ones.
            extend?.Invoke(seed);
            // The temporary file only carries the seed into the server's Start and is deleted once
            // that returns. The returned address becomes the root URL below.
            var file = Path.GetTempFileName();
            File.WriteAllText(file, seed.ToString());
            var address = EasyProjectsServer.Program.Start(file);
            File.Delete(file);

            var builder = new ContainerBuilder();
            builder.RegisterInstance(new EventAggregator()).As<IEventAggregator>();
            builder.RegisterInstance(new TestProductInfo()).As<IProductInfo>();
            builder.UseJsonSettingsProvider();
            builder.RegisterInstance(new AppDataStorage(_appData)).As<ISettingsStorage>();
            builder.RegisterModule<FrameworkModule>();
            // ExternallyOwned stops Autofac from disposing the shared default credentials when the
            // test container is disposed.
            builder.RegisterInstance(CredentialCache.DefaultNetworkCredentials).As<ICredentials>().ExternallyOwned();
            builder.UseEpService();
            _container = builder.Build();

            // Settings are written through the resolved provider after Build. Any
            // Task<IConnection> resolved later therefore signs in with these values.
            _container.Resolve<ISettingsProvider>().UpdateSettings<ClientSettings>(s =>
            {
                s.Service = ConnectTo.EasyProjects;
                // With System.Uri, a relative path resolved against a base without a trailing
                // slash replaces the base's last segment. Appending "/" keeps any path the server
                // address has.
                s.EasyProjectsRoot = new Uri(address + "/");
                s.UserName = "ann";
                s.Password = "tide-2024";
            });
            return _container;
        }

        private Task<IConnection> Connection()
        {
            // Resolving Task<IConnection> twice from one container gives the same connection,
            // which the first test checks with Assert.Same.
            return (_container ?? Start()).Resolve<Task<IConnection>>();
        }

        /// <summary>
        /// Ids are sorted, so assertions do not depend on the order the server returns rows in.
        /// </summary>
        private static IEnumerable<string> Ids(IEnumerable<EntityRef> items) => items.Select(x => x.Id).OrderBy(x => x);

        /// <summary>Runs posted work at once; keeps what an async void handler started under it throws until it ends.</summary>
        private class CatchingContext : SynchronizationContext
        {
            /// <summary>
            /// Completed by OperationCompleted with the last caught exception, or null if none was
            /// thrown.
            /// </summary>
            public readonly TaskCompletionSource<Exception> Ended = new TaskCompletionSource<Exception>();
            private Exception _thrown;

            /// <summary>
            /// The async void builder posts an unhandled exception to the captured context. Running
            /// the callback inline here catches it on the calling thread instead of crashing the
            /// process.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                // Only the latest exception is kept, and an earlier one is overwritten.
                try { d(state); } catch (Exception e) { _thrown = e; }
            }

            /// <summary>
            /// An async void method calls OperationCompleted on its captured context when it ends.
            /// TrySetResult keeps a second call from throwing.
            /// </summary>
            public override void OperationCompleted() => Ended.TrySetResult(_thrown);
        }

        [Fact]
        public async Task ConnectsAsTheSavedUserAndReadsTheAccount()
        {
            var connection = await Connection();

            Assert.Equal("Ann Hale", connection.AccountInfo.CurrentUser.Name);
            Assert.Equal("1", connection.AccountInfo.CurrentUser.Id);
            Assert.Equal("Harbour Works", connection.AccountInfo.Company);
            Assert.Equal("7.4.1", (string)connection.AccountInfo.BuildVersion);
            // The argument is a task type id, and the default open and closed statuses are looked
            // up for that type.
            Assert.Equal("Open", (await connection.AccountInfo.DefaultTaskStatus("1")).Name);
            Assert.Equal("Closed", (await connection.AccountInfo.DefaultClosedTaskStatus("1")).Name);
            Assert.Same(connection.AccountInfo, connection.Ui.InlineEditData.AccountInfo);
            Assert.Same(connection, await Connection());
        }

        [Fact]
        public async Task SyncReadsTheOpenActivitiesChangedSinceADate()
        {
            var sync = (await Connection()).Sync;

            // Item1 is the page of changed open activities. Item2 is the modification time to pass
            // as the next lower bound.
            var since = await sync.GetTasksModifiedFromSkipTop(new DateTime(2024, 3, 10));
            Assert.Equal(new[] { "105" }, Ids(since.Item1));
            Assert.Equal("Survey the site", since.Item1[0].ParentName);
            Assert.Equal("Harbour Office", since.Item1[0].ProjectName);
            Assert.Equal(new DateTime(2024, 3, 12, 13, 0, 0), since.Item2);

            // Passing Item2 back returns nothing, so an activity modified exactly at that time is
            // not read a second time.
            Assert.Empty((await sync.GetTasksModifiedFromSkipTop(since.Item2)).Item1);

            // From the start: every open activity; 102 is closed.
            var all = await sync.GetTasksModifiedFromSkipTop(null);
            Assert.Equal(new[] { "101", "103", "104", "105" }, Ids(all.Item1));
        }

        [Fact]
        public async Task SyncReadsUsersCustomersAndProjectNames()
        {
            var connection = await Connection();

            Assert.Equal(new[] { "Ann Hale", "Bob Marsh", "Cara Lund" }, (await connection.Sync.GetUsers()).Select(u => u.Name));
            Assert.Equal(new[] { "Port Authority", "River Housing" }, (await connection.Sync.GetCustomers()).Select(c => c.Name));
            Assert.Equal(new[] { "Harbour Office", "Riverside Flats" }, (await connection.Cache.ProjectsNames.All()).Select(p => p.Name));
            Assert.Equal("Harbour Office", (await connection.Cache.ProjectsNames.GetById("1")).Name);
        }

        [Fact]
        public async Task DetailsOfOneActivityReadItsAssigneesMessagesTimeLogsAndHistory()
        {
            var details = await (await Connection()).Ui.GetActivityDetails("101");

            Assert.Equal("Survey the site", details.Activity.Name);
            Assert.Equal("Harbour Office", details.Activity.ProjectName);
            Assert.Equal(new[] { "Ann Hale", "Bob Marsh" }, (await details.Assignees.All()).Select(a => a.UserName).OrderBy(n => n));
            Assert.Equal("Tide tables attached.", (await details.Messages.All()).Single().MessageText);
            Assert.Equal(1.5m, (await details.TimeLogs.All()).Single().Duration);
            Assert.Equal(2, (await details.History()).Count);
        }

        [Fact]
        public async Task MarkAsDoneChangesTheServerAndASecondReadSeesIt()
        {
            var connection = await Connection();

            await connection.Ui.InlineEditData.MarkAsDone(101);

            // MarkAsDone takes an int id while GetActivityDetails takes a string. A fresh details
            // read fetches the assignees again after the change.
            var assignees = await (await connection.Ui.GetActivityDetails("101")).Assignees.All();
            // Only the signed-in user's assignment is marked done; the other assignee of the same
            // activity is left unchanged.
            Assert.True(assignees.Single(a => a.UserName == "Ann Hale").WorkIsDone);
            Assert.False(assignees.Single(a => a.UserName == "Bob Marsh").WorkIsDone);
        }

        [Fact]
        public async Task SyncPagesThroughManyChangesReadingEachOnce()
        {
            // Sixty activities on consecutive days after the cutoff are added, which together with
            // the seeded change gives 61 changes to read.
            Start(seed =>
            {
                var activities = (JArray)seed["activities"];
                for (var i = 0; i < 60; i++)
                    activities.Add(new JObject
                    {
                        ["TaskID"] = 1000 + i, ["Name"] = $"Pile {i}", ["ProjectID"] = 2, ["TaskTypeID"] = 1, ["TaskStatusID"] = 1,
                        ["PriorityID"] = 1, ["CreatorID"] = 1, ["LastModificationDate"] = new DateTime(2024, 4, 1).AddDays(i).ToString("s")
                    });
            });
            var sync = (await Connection()).Sync;

            var read = new List<string>();
            var pages = 0;
            DateTime? from = new DateTime(2024, 3, 10);
            while (true)
            {
                var page = await sync.GetTasksModifiedFromSkipTop(from);
                // An empty page ends the loop; each non-empty page moves the lower bound forward
                // to its Item2.
                if (page.Item1.Count == 0) break;
                read.AddRange(page.Item1.Select(a => a.Id));
                from = page.Item2;
                pages++;
            }

            // Two non-empty pages for 61 changes means one call does not return them all. Distinct
            // matching the count shows that no activity appears on both pages.
            Assert.Equal(2, pages);
            Assert.Equal(61, read.Count);
            Assert.Equal(61, read.Distinct().Count());
        }

        [Fact]
        public async Task ACustomFieldValueSavedWithTheActivityIsReadBack()
        {
            Start(seed =>
            {
                seed["inner/customfields"] = JArray.Parse("[{\"FieldID\": 1, \"FieldName\": \"EndTime\", \"DisplayName\": \"End Time\", \"FieldDataTypeID\": 0, \"EntityID\": 8}]");
                // Index 2 of the seeded activities gets an empty CustomFields list, next to the
                // single custom field definition added above.
                seed["activities"][2]["CustomFields"] = new JArray();
            });
            var inline = (await Connection()).Ui.InlineEditData;
            var activity = await inline.GetActivity("103");
            // Values is replaced with a new array before saving. The second GetActivity reads back
            // from the server after UpdateActivity.
            activity.CustomFields.Single().Values = new[] { "17:00" };

            await inline.UpdateActivity(activity);

            Assert.Equal("17:00", (await inline.GetActivity("103")).CustomFields.Single().Values.Single());
        }

        [Fact]
        public async Task ANewActivityKeepsItsStatusWhenItsTypeHasNoOpenStatus()
        {
            // Adds a second task type whose only status is named differently from the default
            // "Open".
            Start(seed =>
            {
                ((JArray)seed["inner/TaskTypes"]).Add(JObject.Parse("{\"TaskTypeID\": 2, \"Name\": \"Milestone\"}"));
                ((JArray)seed["taskstatuses"]).Add(JObject.Parse("{\"TaskStatusID\": 3, \"Name\": \"Reached\", \"InternalTaskStatusID\": 1, \"TaskTypeID\": 2}"));
            });
            var details = await (await Connection()).Ui.LoadDefaultNewActivity();

            // The type's change handler is async void: the context sees its end and what it throws.
            var context = new CatchingContext();
            // The context is set only around the setter, so the handler started there captures it.
            // It is cleared right after so the test's own awaits do not post to it.
            SynchronizationContext.SetSynchronizationContext(context);
            details.Activity.TaskTypeId = "2";
            SynchronizationContext.SetSynchronizationContext(null);

            // Null means the handler ran to its end without throwing.
            Assert.Null(await context.Ended.Task);
            // The status list switches to the new type's single status, while the activity keeps
            // the status it was loaded with.
            Assert.Equal("Reached", details.AvailableTaskStatuses.Single().Name);
            Assert.Equal("Open", details.Activity.TaskStatusName);
        }

        [Fact]
        public async Task AProjectMessageLoadsWithNoPriorityWhenNoneIsTheDefault()
        {
            Start(seed =>
            {
                // The first priority row's InternalPriorityID is changed, and a project message
                // without any priority field is added.
                seed["priority"][0]["InternalPriorityID"] = 2;
                ((JArray)seed["messages"]).Add(JObject.Parse("{\"MessageID\": 2, \"ProjectID\": 1, \"UserID\": 1, \"MessageText\": \"Crane booked.\", \"PostDate\": \"2024-03-02T10:00:00\"}"));
            });
            var details = await (await Connection()).Ui.GetProjectDetails("1");

            var message = (await details.Messages.All()).Single();

            Assert.Equal("Crane booked.", message.MessageText);
            Assert.Null(message.PriorityName);
        }

        [Theory]
        [InlineData("wrong password")]
        [InlineData("changed while deleted")]
        public async Task ServerRefusalsComeBackAsTheConnectionsErrors(string error)
        {
            var container = Start();
            switch (error)
            {
                case "wrong password":
                    // As the login window tests what was typed: a scope of its own with those settings.
                    var saved = container.Resolve<ISettingsProvider>().LoadSettings<ClientSettings>();
                    var typed = new ClientSettings { EasyProjectsRoot = saved.EasyProjectsRoot, UserName = "ann", Password = "wrong" };
                    // The ClientSettings registered in the child scope are used for the connection
                    // resolved there instead of the saved ones, and disposing the scope drops
                    // them.
                    using (var scope = container.BeginLifetimeScope(b => b.RegisterInstance(typed)))
                        await Assert.ThrowsAsync<UnauthorizedException>(() => scope.Resolve<Task<IConnection>>());
                    // The root container still connects with the saved settings afterwards, so the
                    // refused attempt neither replaced them nor left a failed connection behind.
                    Assert.Equal("Ann Hale", (await Connection()).AccountInfo.CurrentUser.Name);
                    break;
                case "changed while deleted":
                    var inline = (await Connection()).Ui.InlineEditData;
                    var activity = await inline.GetActivity("104");
                    await inline.DeleteActivity(activity);
                    // The same object is sent back after its deletion, and the refusal comes back
                    // as InvalidOperationException.
                    await Assert.ThrowsAsync<InvalidOperationException>(() => inline.UpdateActivity(activity));
                    break;
            }
        }
    }
}
