using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Client;
using Evtalix.EasyProjects.Client.Model;
using Evtalix.Framework;
using Evtalix.Framework.Settings;
using Evtalix.Services.Exceptions;
using Newtonsoft.Json.Linq;
using Xunit;
using EpTask = Evtalix.EasyProjects.Client.Model.Task;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Tests.EasyProjects
{
    /// <summary>The Easy Projects client against the server stand-in, started in-process on a free port with seed.json.</summary>
    public class EpRestApiTests
    {
        private const int GeneratedProjects = 230;
        private readonly string _address;

        public EpRestApiTests()
        {
            // Enough open projects that the client reads them in more than one page of 200.
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EasyProjects", "seed.json")));
            var projects = (JArray)seed["projects"];
            for (var i = 0; i < GeneratedProjects; i++)
                projects.Add(new JObject { ["ProjectID"] = 1000 + i, ["Name"] = $"Berth {i}", ["ProjectStatusID"] = 1, ["PriorityID"] = 1 });
            var file = Path.GetTempFileName();
            File.WriteAllText(file, seed.ToString());
            _address = EasyProjectsServer.Program.Start(file);
            File.Delete(file);
        }

        /// <summary>As EasyProjectsConnection.Initialize builds it from the saved ClientSettings.</summary>
        private EpRestApi Api(string password = "tide-2024")
        {
            var settings = new ClientSettings
            {
                EasyProjectsRoot = new Uri(_address + "/"),
                UserName = "ann",
                Password = password,
                UseWindowsCredential = false
            };
            return new EpRestApi(settings, CredentialCache.DefaultCredentials, null);
        }

        [Fact]
        public async Task SignsInAndListsProjectsAndActivitiesByFilterAndPage()
        {
            var api = Api();
            await api.IsConnected();
            Assert.Equal("Ann Hale", (await api.GetCurrentUser()).Name);

            var open = await api.Query<Project>().FilterRaw(Project.Filter_ProjectStatusCompletedFalse).ExecutePaged(true);
            Assert.Equal(GeneratedProjects + 2, open.Count);
            Assert.DoesNotContain(open, p => p.Name == "Old Depot");
            var mine = await api.Query<Project>(typeof(MyProjects)).ExecutePaged(true);
            Assert.Equal(new[] { "Harbour Office", "Riverside Flats" }, mine.Select(p => p.Name));

            // The sync's query: open activities of open projects modified since a day, oldest first.
            EpRestApi.QueryArgs<EpTask> Changed() => api.Query<EpTask>()
                .FilterRaw(EpTask.Filter_TaskStatusCompletedFalse)
                .FilterRaw(EpTask.Filter_ProjectStatusCompletedFalse)
                .FilterBy(x => x.LastModificationDate, new DateTime(2024, 3, 2), FilterOperator.GreaterOrEqual)
                .OrderBy(x => x.LastModificationDate);
            var first = await Changed().Take(1).Execute();
            var second = await Changed().Skip(1).Take(1).Execute();
            Assert.Equal(new[] { 103, 105 }, first.Concat(second).Select(t => t.TaskID));
            Assert.Equal(101, second.Single().ParentID);
        }

        [Fact]
        public async Task CreatesAnActivityThenUpdatesAndReadsItBack()
        {
            var api = Api();
            var created = await api.Post(new ClientTask
            {
                Name = "Fit the cranes",
                ProjectID = 3,
                TaskTypeID = 1,
                TaskStatusID = 1,
                PriorityID = 1,
                StartDate = new DateTime(2024, 4, 8),
                EndDate = new DateTime(2024, 4, 12)
            });
            Assert.True(created.TaskID > 105);

            var update = await api.Get<ClientTask>(created.TaskID);
            update.Name = "Fit the harbour cranes";
            await api.Put(created.TaskID, update);

            var read = await api.Get<EpTask>(created.TaskID);
            Assert.Equal("Fit the harbour cranes", read.Name);
            Assert.Equal(3, read.ProjectID);
            Assert.Equal(new DateTime(2024, 4, 8), read.StartDate);
            Assert.Equal(new DateTime(2024, 4, 12), read.EndDate);
            Assert.NotNull(read.LastModificationDate);
        }

        [Fact]
        public async Task AWrongPasswordEndsInTheAuthenticationError()
        {
            await Assert.ThrowsAsync<UnauthorizedException>(() => Api("wrong").GetCurrentUser());
        }

        [Fact]
        public async Task AnUnknownIdEndsInTheNotFoundError()
        {
            var api = Api();
            await Assert.ThrowsAsync<EntityNotFoundException>(() => api.Get<EpTask>(999));
            await Assert.ThrowsAsync<EntityNotFoundException>(() => api.Delete<ClientTask>(999));
            // Done/Resume answers not found when the server lacks it; the client says so.
            await Assert.ThrowsAsync<NotSupportedException>(() => api.SetActivityWorkIsDoneForCurrentUser(999));
        }
    }
}
