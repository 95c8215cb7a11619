/*
 * Runs the Easy Projects REST client against an in-process server seeded from seed.json, each test
 * building its client with Api(). One test posts a task, renames it by reading, changing and
 * putting it back, then checks the stored fields. The other two check sign-in by posted
 * credentials and the NotSupportedException for a missing Done/Resume action.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Client;
using Evtalix.EasyProjects.Client.Model;
using Evtalix.Framework;
using Evtalix.Framework.Settings;
using Xunit;
using EpTask = Evtalix.EasyProjects.Client.Model.Task;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Tests.EasyProjects
{
    /// <summary>The Easy Projects client against the server stand-in, started in-process on a free port with seed.json.</summary>
    public class EpRestApiTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so this field initializer starts
        /// a server from seed.json once per test.
        /// </summary>
        private readonly string _address = EasyProjectsServer.Program.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EasyProjects", "seed.json"));

        /// <summary>As EasyProjectsConnection.Initialize builds it from the saved ClientSettings.</summary>
        private EpRestApi Api()
        {
            var settings = new ClientSettings
            {
                EasyProjectsRoot = new Uri(_address + "/"),
                UserName = "ann",
                Password = "tide-2024",
                UseWindowsCredential = false
            };
            return new EpRestApi(settings, CredentialCache.DefaultCredentials, null);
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
            // Taking the seeded tasks to end at ID 105, an ID above that is one the server
            // assigned to the new task.
            Assert.True(created.TaskID > 105);

            // Put sends the whole task, so it is read first and only Name is changed; the dates
            // and project checked below keep their posted values.
            var update = await api.Get<ClientTask>(created.TaskID);
            update.Name = "Fit the harbour cranes";
            await api.Put(created.TaskID, update);

            // EpTask is the model's Task, aliased to keep it apart from
            // System.Threading.Tasks.Task.
            var read = await api.Get<EpTask>(created.TaskID);
            Assert.Equal("Fit the harbour cranes", read.Name);
            Assert.Equal(3, read.ProjectID);
            Assert.Equal(new DateTime(2024, 4, 8), read.StartDate);
            Assert.Equal(new DateTime(2024, 4, 12), read.EndDate);
            Assert.NotNull(read.LastModificationDate);
        }

        [Fact]
        public async Task AuthenticatesWithTheCredentialsPostedNotInTheAddress()
        {
            // The stand-in reads them from the posted form only.
            Assert.Equal("", await Api().Authenticate("ann", "tide-2024"));
        }

        [Fact]
        public async Task MarkingDoneWhereTheServerAnswersNotFoundIsNotSupported()
        {
            // Done/Resume answers not found when the server lacks it; the client says so.
            await Assert.ThrowsAsync<NotSupportedException>(() => Api().SetActivityWorkIsDoneForCurrentUser(999));
        }
    }
}
