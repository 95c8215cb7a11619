/*
 * Checks the Redmine side without a real server. Some tests build a container like the add-in's
 * with the Redmine module. Others construct services directly, passing nulls for unused
 * dependencies. Each gets a RedmineManager through an AsyncLazy that either throws, to prove the
 * server is never reached, or points at a Pages server answering fixed JSON or XML documents.
 * Mappings subclasses TaskService so the tests can call its issue/activity mapping methods
 * directly. Tests that build a container store it for Dispose, which also removes the per-test
 * settings folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autofac;
using Caliburn.Micro;
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using Evtalix.Framework.Ui;
using Evtalix.Model;
using Evtalix.Redmine;
using Evtalix.Redmine.ClientModel;
using Evtalix.Redmine.Services;
using Evtalix.Redmine.SharedApi;
using Evtalix.Services;
using Evtalix.Services.Redmine;
using Nito.AsyncEx;
using Redmine.Net.Api;
using Xunit;
using ClientTypes = Redmine.Net.Api.Types;
using CustomField = Evtalix.Model.CustomField;
using Message = Evtalix.Model.Message;
using Task = System.Threading.Tasks.Task;
using TaskStatus = Evtalix.Model.TaskStatus;
using User = Evtalix.Model.User;

namespace Evtalix.Tests.Redmine
{
    /// <summary>
    /// The rules of the Redmine side that hold without a Redmine server: the browser links, the
    /// status and custom field mappings, the paging of the REST client and the licence gate. Where
    /// a client must read something, Pages answers with the document it asks for.
    /// </summary>
    public class RedmineRulesTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets its own
        /// settings folder.
        /// </summary>
        private readonly string _appData = Path.Combine(Path.GetTempPath(), "evtalix-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set only by Container(), which some tests never call, hence the null check in Dispose.
        /// </summary>
        private IContainer _container;

        private class TestProductInfo : ProductInfo
        {
            public TestProductInfo()
            {
                LicenseFilePath = "EvtalixSoftware/Tests/license.lic";
            }
        }

        /// <summary>The task service's mappings between Redmine issues and activities.</summary>
        private class Mappings : TaskService
        {
            /// <summary>
            /// Every constructor dependency is null, so only members that use none of them can be
            /// called on this object.
            /// </summary>
            public Mappings() : base(null, null, null, null, null)
            {
            }

            /// <summary>
            /// Maps an issue read from Redmine to an activity, passing no third string argument and
            /// no custom field definitions.
            /// </summary>
            public RedmineActivity Read(ClientTypes.Issue issue, User me, IList<TaskStatus> statuses, IList<UserGroup> groups) =>
                Mapping(issue, me, (string)null, statuses, new List<CustomField>(), groups);

            public ClientTypes.Issue Write(Activity activity) => Mapping(activity);
        }

        public void Dispose()
        {
            _container?.Dispose();
            if (Directory.Exists(_appData)) Directory.Delete(_appData, true);
        }

        /// <summary>The framework's services with the Redmine module, as the add-in would register them.</summary>
        private IContainer Container()
        {
            // Pointed at the test folder before the container is built, so any settings lookup
            // through this variable stays inside it.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);
            var builder = new ContainerBuilder();
            builder.RegisterInstance(new EventAggregator()).As<IEventAggregator>();
            builder.RegisterInstance(new TestProductInfo()).As<IProductInfo>();
            builder.UseJsonSettingsProvider();
            builder.RegisterInstance(new AppDataStorage(_appData)).As<ISettingsStorage>();
            builder.RegisterModule<FrameworkModule>();
            builder.RegisterModule<EventAggregationAutoSubscriptionModule>();
            builder.RegisterModule<RedmineServicesModule>();
            // Stored so that Dispose can release it.
            return _container = builder.Build();
        }

        /// <summary>
        /// The API key is never checked by the Pages answers below; it only lets the clients build
        /// authenticated requests.
        /// </summary>
        private static ClientSettings Settings(Uri root) => new ClientSettings { EasyProjectsRoot = root, UseApiKey = true, ApiKey = "k" };

        [Theory]
        [InlineData("https://redmine.example/", "https://redmine.example/issues/12", "https://redmine.example/projects/7")]
        [InlineData("https://host.example/redmine/rest/v1/", "https://host.example/redmine/issues/12", "https://host.example/redmine/projects/7")]
        [InlineData("https://host.example/rest.ashx/v1", "https://host.example/issues/12", "https://host.example/projects/7")]
        public void LinksFollowTheSavedServerAddress(string root, string task, string project)
        {
            // The service is resolved while an old root is saved, and the root changes afterwards.
            // The expected links therefore show that it reads the current setting at each call.
            // The second and third cases show the "rest/v1" and "rest.ashx/v1" tails being dropped
            // from the link base.
            var container = Container();
            var settings = container.Resolve<ISettingsProvider>();
            settings.UpdateSettings<ClientSettings>(s => s.EasyProjectsRoot = new Uri("https://old.example/"));
            var urls = container.Resolve<IUrlService>();

            settings.UpdateSettings<ClientSettings>(s => s.EasyProjectsRoot = new Uri(root));

            Assert.Equal(task, urls.GetTaskUrl(12).AbsoluteUri);
            Assert.Equal(project, urls.GetProjectUrl(7).AbsoluteUri);
            // Task id 0 is rejected before any browser is opened.
            Assert.Throws<ArgumentOutOfRangeException>(() => urls.OpenTask(0));
        }

        [Fact]
        public async Task ProjectStatusesAreRedminesCodesWithOnlyClosedCompleted()
        {
            // The manager factory throws if it is ever evaluated, so the statuses must come from
            // the service without asking the server.
            var account = new AccountService(new AsyncLazy<RedmineManager>(() => throw new InvalidOperationException("no server")), null);

            var statuses = await account.GetProjectStatuses();

            // Three fixed statuses with Redmine's codes 1, 5 and 9; only Closed counts as
            // completed, and the default status is Active (1).
            Assert.Equal(new[] { "1 Active False", "5 Closed True", "9 Archived False" },
                statuses.Select(x => $"{x.Id} {x.Name} {(bool)x.TreatAsCompleted}"));
            Assert.Equal("1", (await account.GetDefaultProjectStatus()).Id);
        }

        [Fact]
        public async Task ARolesIssuePermissionsGiveItsTaskRights()
        {
            var documents = new Dictionary<string, string>
            {
                ["/roles.json"] = "{\"roles\":[{\"id\":3,\"name\":\"Developer\",\"permissions\":[\"view_issues\",\"add_issues\",\"edit_issues\"]}],\"total_count\":1}",
                ["/roles/1.json"] = "{\"role\":{\"id\":1,\"name\":\"Non member\",\"permissions\":[\"view_issues\"]}}"
            };
            // Every path not in the dictionary is answered with 404.
            using (var pages = new Pages(r => documents.TryGetValue(r.Url.AbsolutePath, out var body) ? (200, body) : (404, "")))
            {
                var account = new AccountService(new AsyncLazy<RedmineManager>(() => Task.FromResult(new RedmineManager(pages.Root.AbsoluteUri, "k"))), null);

                var roles = await account.GetRoles();

                // The "Non member" role from /roles/1.json comes first, with view only. Developer
                // gets add and edit from add_issues and edit_issues. Its list has no delete
                // permission, so CanDelete stays false, while viewing is granted.
                Assert.Equal(new[] { "Non member False False False True", "Developer True True False True" },
                    roles.Select(x => $"{x.Name} {x.TasksPermission.CanAdd} {x.TasksPermission.CanEdit} {x.TasksPermission.CanDelete} {x.TasksPermission.CanView}"));
            }
        }

        /// <summary>
        /// Cases in order: open and assigned to me gives MyWork. A closed issue is completed and
        /// Absent although still mine. An issue assigned to group 20, which contains user 5, counts
        /// as mine on MyWork. An issue assigned to another user is Absent and not mine.
        /// </summary>
        [Theory]
        [InlineData(1, 5, "Ann Lee", false, HomePageTab.MyWork, true)]
        [InlineData(5, 5, "Ann Lee", true, HomePageTab.Absent, true)]
        [InlineData(1, 20, "Team", false, HomePageTab.MyWork, true)]
        [InlineData(1, 6, "Bob Roe", false, HomePageTab.Absent, false)]
        public void AnIssueIsMineAndCompletedByItsAssigneeAndStatus(int statusId, int assigneeId, string assigneeName, bool completed, HomePageTab tab, bool mine)
        {
            var statuses = new List<TaskStatus>
            {
                new TaskStatus { Id = "1", Name = "New", TreatAsCompleted = false },
                new TaskStatus { Id = "5", Name = "Closed", TreatAsCompleted = true }
            };
            // Group 20 has user 5 as its only member, which makes the third case's issue count as
            // the current user's.
            var groups = new List<UserGroup> { new UserGroup { Id = "20", Name = "Team", Users = new Dictionary<int, string> { [5] = "Ann Lee" } } };
            var issue = new ClientTypes.Issue
            {
                Id = 3,
                Subject = "Fix the quay",
                Project = new ClientTypes.IdentifiableName { Id = 1, Name = "Harbour" },
                Status = new ClientTypes.IdentifiableName { Id = statusId },
                AssignedTo = new ClientTypes.IdentifiableName { Id = assigneeId, Name = assigneeName }
            };

            // The current user is id "5", matching the assignee in the first two cases.
            var activity = new Mappings().Read(issue, new User { Id = "5", Name = "Ann Lee" }, statuses, groups);

            Assert.Equal(completed, activity.TaskStatusCompleted);
            Assert.Equal(tab, activity.HomePageTab);
            Assert.Equal(mine, activity.IsCurrentUserAssignee);
            Assert.Equal(assigneeName, activity.SingleAssignee.Name);
        }

        /// <summary>
        /// The value is typed in the given culture and goes to Redmine in a fixed format. A German
        /// day.month.year date goes as year-month-day, true as "1", and a German decimal comma
        /// becomes a point. A string field is sent unchanged even when it looks like a number.
        /// </summary>
        [Theory]
        [InlineData(FieldType.Date, "de-DE", "05.03.2024", "2024-03-05")]
        [InlineData(FieldType.Boolean, "en-US", "True", "1")]
        [InlineData(FieldType.Decimal, "de-DE", "1,5", "1.5")]
        [InlineData(FieldType.String, "de-DE", "1,5", "1,5")]
        public void CustomFieldValuesGoToRedmineInItsFormat(FieldType type, string culture, string value, string sent)
        {
            // The thread's culture is changed only for this test and restored in finally, so later
            // tests on the same thread are unaffected.
            var current = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            try
            {
                var field = new CustomField(new CustomFieldMetadata { Id = "8", Name = "Field", FieldTypeEnum = type }) { Values = new List<string> { value } };
                var activity = new Activity { Id = "3", Name = "Fix the quay", ProjectId = "1", TaskStatusId = "1", TaskTypeId = "2", CustomFields = new List<CustomField> { field } };

                var issue = new Mappings().Write(activity);

                // The field's string id "8" is sent as the integer 8.
                Assert.Equal(8, issue.CustomFields.Single().Id);
                Assert.Equal(sent, issue.CustomFields.Single().Values.Single().Info);
            }
            finally
            {
                CultureInfo.CurrentCulture = current;
            }
        }

        [Fact]
        public async Task TheSharedApisIssueFieldsOfATrackerAreMappedByTheirFormat()
        {
            // Six fields. Asking for tracker 2 must keep 1 to 4: float maps to Decimal, list to
            // List, bool to Boolean, and the unknown format to String. Field 5 is dropped because
            // it belongs only to tracker 1, and field 6 because it customizes projects rather than
            // issues. Field 2 is a multiple list whose second value has no label.
            const string fields = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><custom_fields type=\"array\">" +
                "<custom_field><id>1</id><name>Size</name><customized_type>issue</customized_type><field_format>float</field_format><visible>true</visible>" +
                "<is_for_all>true</is_for_all><trackers type=\"array\"><tracker id=\"2\" name=\"Feature\"/></trackers></custom_field>" +
                "<custom_field><id>2</id><name>Colour</name><customized_type>issue</customized_type><field_format>list</field_format><visible>true</visible>" +
                "<multiple>true</multiple><is_for_all>true</is_for_all><trackers type=\"array\"><tracker id=\"2\" name=\"Feature\"/></trackers>" +
                "<possible_values type=\"array\"><possible_value><value>r</value><label>Red</label></possible_value><possible_value><value>g</value></possible_value></possible_values></custom_field>" +
                "<custom_field><id>3</id><name>Reviewed</name><customized_type>issue</customized_type><field_format>bool</field_format><visible>true</visible>" +
                "<is_for_all>true</is_for_all><trackers type=\"array\"><tracker id=\"2\" name=\"Feature\"/></trackers></custom_field>" +
                "<custom_field><id>4</id><name>Odd</name><customized_type>issue</customized_type><field_format>odd_format</field_format><visible>true</visible>" +
                "<is_for_all>true</is_for_all><trackers type=\"array\"><tracker id=\"2\" name=\"Feature\"/></trackers></custom_field>" +
                "<custom_field><id>5</id><name>Bug only</name><customized_type>issue</customized_type><field_format>int</field_format><visible>true</visible>" +
                "<is_for_all>true</is_for_all><trackers type=\"array\"><tracker id=\"1\" name=\"Bug\"/></trackers></custom_field>" +
                "<custom_field><id>6</id><name>Budget</name><customized_type>project</customized_type><field_format>float</field_format><visible>true</visible>" +
                "<is_for_all>true</is_for_all><trackers type=\"array\"><tracker id=\"2\" name=\"Feature\"/></trackers></custom_field>" +
                "</custom_fields>";
            var documents = new Dictionary<string, string>
            {
                ["/public/settings.xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><settings><rest_api_enabled>true</rest_api_enabled><plugin_version>0.0.6</plugin_version></settings>",
                ["/shared/settings.xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><settings><text_formatting>textile</text_formatting></settings>",
                ["/shared/custom_fields.xml"] = fields
            };
            using (var pages = new Pages(r => documents.TryGetValue(r.Url.AbsolutePath, out var body) ? (200, body) : (404, "")))
            {
                var settings = Settings(pages.Root);
                var shared = new SharedApiClient(settings, null);
                var connection = new RedmineConnection(settings, new RedmineRestClient(settings, shared, null), shared, null, null, null, null);
                // The manager throws if used, so the fields must come through the connection's
                // shared API alone.
                var tasks = new TaskService(new AsyncLazy<RedmineManager>(() => throw new InvalidOperationException("no server")), connection, null, null, null);

                var mapped = await tasks.GeIssueCustomFields(null, "2");

                Assert.Equal(new[] { "Size Decimal", "Colour List", "Reviewed Boolean", "Odd String" }, mapped.Select(x => $"{x.Name} {x.FieldTypeEnum}"));
                var colour = mapped[1].Metadata;
                Assert.True(colour.IsMultiple);
                Assert.Equal(new[] { "r", "g" }, colour.AvailableValues);
                // A value without a label pairs with itself as its label.
                Assert.Equal(new[] { "r=Red", "g=g" }, colour.ValuePairs.Select(x => $"{x.Key}={x.Value}"));
            }
        }

        [Fact]
        public async Task WithoutTheSharedApiEveryVisibleIssueFieldIsReadWhenNoTrackerIsAsked()
        {
            // Only /custom_fields.json is answered, so the shared API documents get 404. With no
            // tracker asked, every visible issue field is kept whatever its trackers. "Hidden" is
            // dropped only because visible is false.
            const string fields = "{\"custom_fields\":[" +
                "{\"id\":1,\"name\":\"Size\",\"customized_type\":\"issue\",\"field_format\":\"float\",\"visible\":true,\"trackers\":[{\"id\":2,\"name\":\"Feature\"}]}," +
                "{\"id\":5,\"name\":\"Bug only\",\"customized_type\":\"issue\",\"field_format\":\"int\",\"visible\":true,\"trackers\":[{\"id\":1,\"name\":\"Bug\"}]}," +
                "{\"id\":7,\"name\":\"Hidden\",\"customized_type\":\"issue\",\"field_format\":\"string\",\"visible\":false,\"trackers\":[{\"id\":1,\"name\":\"Bug\"}]}" +
                "],\"total_count\":3}";
            using (var pages = new Pages(r => r.Url.AbsolutePath == "/custom_fields.json" ? (200, fields) : (404, "")))
            {
                var settings = Settings(pages.Root);
                var shared = new SharedApiClient(settings, null);
                var connection = new RedmineConnection(settings, new RedmineRestClient(settings, shared, null), shared, null, null, null, null);
                var tasks = new TaskService(new AsyncLazy<RedmineManager>(() => Task.FromResult(new RedmineManager(pages.Root.AbsoluteUri, "k"))), connection, null, null, null);

                var mapped = await tasks.GeIssueCustomFields(null, null);

                Assert.Equal(new[] { "Size", "Bug only" }, mapped.Select(x => x.Name));
            }
        }

        [Fact]
        public async Task ATimeEntryLoggedOnAProjectWithoutAnIssueIsReadWithNoTask()
        {
            // An entry on project 7 with no issue, logging 1.5 hours.
            const string entries = "{\"time_entries\":[{\"id\":4,\"project\":{\"id\":7,\"name\":\"Harbour\"},\"user\":{\"id\":5,\"name\":\"Ann Lee\"}," +
                "\"hours\":1.5,\"comments\":\"Quay meeting\",\"spent_on\":\"2024-03-05\"}],\"total_count\":1}";
            using (var pages = new Pages(r => r.Url.AbsolutePath == "/time_entries.json" ? (200, entries) : (404, "")))
            {
                var tasks = new TaskService(new AsyncLazy<RedmineManager>(() => Task.FromResult(new RedmineManager(pages.Root.AbsoluteUri, "k"))), null, null, null, null);

                var entry = Assert.Single(await tasks.GetTimeLogs(null, null, null));

                // The missing issue reads as task id 0, and hours become a decimal duration.
                Assert.Equal(new object[] { "4", 0, 1.5m, "Quay meeting" }, new object[] { entry.Id, entry.TaskId, entry.Duration, entry.Description });
            }
        }

        [Fact]
        public async Task AMessagePostedOnAProjectBecomesNewsOfTheProject()
        {
            // The documents Connect and GetProjectDetails ask for: the current user, project 7,
            // the project list, and empty trackers and custom fields.
            var documents = new Dictionary<string, string>
            {
                ["/users/current.json"] = "{\"user\":{\"id\":5,\"login\":\"ann\",\"firstname\":\"Ann\",\"lastname\":\"Lee\"}}",
                ["/projects/7.json"] = "{\"project\":{\"id\":7,\"name\":\"Harbour\",\"identifier\":\"harbour\",\"status\":1}}",
                ["/projects.json"] = "{\"projects\":[{\"id\":7,\"name\":\"Harbour\",\"identifier\":\"harbour\",\"status\":1}],\"total_count\":1,\"offset\":0,\"limit\":100}",
                ["/trackers.json"] = "{\"trackers\":[]}",
                ["/custom_fields.json"] = "{\"custom_fields\":[],\"total_count\":0}"
            };
            var posted = new List<string>();
            (int, string) Answer(System.Net.HttpListenerRequest request)
            {
                // Reads are answered from the dictionary. Each POST's path and body are recorded
                // and answered with 201 and a news id.
                if (request.HttpMethod != "POST")
                    return documents.TryGetValue(request.Url.AbsolutePath, out var body) ? (200, body) : (404, "");
                using (var reader = new StreamReader(request.InputStream))
                    posted.Add($"{request.Url.AbsolutePath} {reader.ReadToEnd()}");
                return (201, "{\"news\":{\"id\":3}}");
            }

            using (var pages = new Pages(Answer))
            {
                var settings = Settings(pages.Root);
                var shared = new SharedApiClient(settings, null);
                var connection = new RedmineConnection(settings, new RedmineRestClient(settings, shared, null), shared, null, null, null, null);
                await connection.Connect();
                var details = await connection.Ui.GetProjectDetails("7");

                // A two-line message: the expected title is its first line, and the description is
                // the full text with the newline escaped in JSON.
                await details.Messages.Post(new Message { MessageText = "The quay opens on Monday\nBring boots.", ProjectId = 7 });

                var post = Assert.Single(posted);
                Assert.StartsWith("/projects/7/news.json ", post);
                Assert.Contains("\"title\":\"The quay opens on Monday\"", post);
                Assert.Contains("\"description\":\"The quay opens on Monday\\nBring boots.\"", post);
            }
        }

        /// <summary>
        /// Cases: 250 issues are read in full over several pages. When the page at offset 100
        /// fails, its 100 issues are lost but reading goes on, giving 150. 40 issues fit on one
        /// page.
        /// </summary>
        [Theory]
        [InlineData(250, -1, 250)]
        [InlineData(250, 100, 150)]
        [InlineData(40, -1, 40)]
        public async Task EveryPageOfAListIsRead(int total, int failingOffset, int read)
        {
            (int, string) Page(System.Net.HttpListenerRequest request)
            {
                // Answers one page: ids offset+1 up to offset+min(limit, total-offset), with
                // Max(0, …) giving an empty page past the end. The page at failingOffset gets a
                // 500 instead.
                var offset = int.Parse(request.QueryString["offset"]);
                var limit = int.Parse(request.QueryString["limit"]);
                if (offset == failingOffset)
                    return (500, "");
                var issues = Enumerable.Range(offset + 1, Math.Max(0, Math.Min(limit, total - offset)))
                    .Select(id => $"{{\"id\":{id},\"subject\":\"Issue {id}\",\"project\":{{\"id\":1,\"name\":\"Harbour\"}}}}");
                return (200, $"{{\"issues\":[{string.Join(",", issues)}],\"total_count\":{total},\"offset\":{offset},\"limit\":{limit}}}");
            }

            using (var pages = new Pages(Page))
            {
                var settings = Settings(pages.Root);
                var client = new RedmineRestClient(settings, new SharedApiClient(settings, null), null);

                // The caller's own offset of 7 is passed in to show that the client replaces it.
                var issues = await client.GetAll<IssueNamesList, IssueName>(new NameValueCollection { { "status_id", "open" }, { "offset", "7" } });

                // With no failure every id from 1 to total is expected. With failingOffset 100,
                // only ids up to 100 and above 200 remain.
                Assert.Equal(Enumerable.Range(1, total).Where(id => id <= failingOffset || id > failingOffset + 100 || failingOffset < 0),
                    issues.Select(x => x.id));
                // The caller's offset gives way to the client's; its other filters go with every page.
                Assert.All(pages.Requests, x => Assert.Contains("status_id=open", x));
                // Offsets go 0, 100, … for total/100 + 2 requests. For 250 that is 4 requests (0,
                // 100, 200, 300), the last answered with an empty page. For 40 it is 2 requests (0
                // and 100). The failing case makes the same 4 requests, so a failed page does not
                // end the reading.
                Assert.Equal(Enumerable.Range(0, total / 100 + 2).Select(i => i * 100),
                    pages.Requests.Select(x => int.Parse(Regex.Match(x, "[?&]offset=([0-9]+)").Groups[1].Value)));
            }
        }

        [Fact]
        public async Task AReadOnlyLicenceStopsEveryChangeBeforeTheServer()
        {
            // The licence service comes from the add-in-like container; the assertions below
            // expect it to be read-only.
            var licence = Container().Resolve<ILicenseService>();
            var asked = false;
            // Set as soon as anything tries to reach the server, which would happen before any
            // request is sent.
            var tasks = new TaskService(new AsyncLazy<RedmineManager>(() =>
            {
                asked = true;
                throw new InvalidOperationException("no server");
            }), null, null, null, licence);
            var activity = new Activity { Id = "3", Name = "Fix the quay", ProjectId = "1" };
            // Seven changing calls covering messages, time logs, activities and watchers; each
            // must throw the read-only exception.
            var changes = new Func<Task>[]
            {
                () => tasks.AddMessage("3", "Done?", false),
                () => tasks.AddTimeLog(new TimeEntry { TaskId = 3, Duration = 1 }),
                () => tasks.DeleteTimeLog(new TimeEntry { Id = "4" }),
                () => tasks.Insert(activity, null, null),
                () => tasks.UpdateActivity(activity),
                () => tasks.DeleteActivity(activity),
                () => tasks.AddWatchers("3", new User { Id = "6" })
            };

            foreach (var change in changes)
                await Assert.ThrowsAsync<ReadOnlyLicenseException>(change);
            // The manager was never asked for, so every change was refused before any server call.
            Assert.False(asked);
        }
    }
}
