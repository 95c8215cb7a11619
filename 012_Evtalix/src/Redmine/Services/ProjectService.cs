using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using Evtalix.Model;
using Evtalix.Redmine.ClientModel;
using Evtalix.Services;
using Nito.AsyncEx;
using Redmine.Net.Api;
using ClientTypes = Redmine.Net.Api.Types;
using Project = Evtalix.Model.Project;
using ProjectStatus = Evtalix.Redmine.ClientModel.ProjectStatus;
using Task = System.Threading.Tasks.Task;
using User = Evtalix.Model.User;

namespace Evtalix.Redmine.Services
{
    /// <summary>
    /// The connection's projects (RedmineConnection.Projects): the projects list and one project
    /// through the REST client, the members through the memberships of RedmineManager, the news of
    /// a project as its messages.
    /// </summary>
    public class ProjectService
    {
        /// <summary>
        /// Asked with every project, so the modules (time tracking, ...) and trackers come along.
        /// </summary>
        private static readonly Dictionary<string, object> Include = new Dictionary<string, object> { { "include", "trackers,enabled_modules" } };

        private readonly RedmineRestClient _restClient;
        private readonly AsyncLazy<RedmineManager> _client;

        public ProjectService(RedmineRestClient restClient, AsyncLazy<RedmineManager> client)
        {
            _restClient = restClient;
            _client = client;
        }

        /// <summary>
        /// A Redmine identifier from a project name: lower-case letters, digits and dashes, e.g.
        /// "My New Project!" gives "my-new-project"; at most 100 characters.
        /// </summary>
        public static string GenerateIdentifierByName(string name)
        {
            var identifier = Regex.Replace((name ?? string.Empty).ToLowerInvariant(), "[^a-z0-9_]+", "-").Trim('-');
            return identifier.Length > 100 ? identifier.Substring(0, 100).TrimEnd('-') : identifier;
        }

        public async System.Threading.Tasks.Task<IList<Project>> All()
        {
            return (await _restClient.GetAll<ProjectList, ClientModel.Project>(Include)).Select(Mapping).ToList();
        }

        public async System.Threading.Tasks.Task<Project> Get(string projectId)
        {
            return Mapping((await _restClient.Get<ProjectItem>(projectId.ToId(), Include)).Item);
        }

        /// <summary>
        /// The count projects changed last.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<Project>> GetLastProjects(int count)
        {
            return (await All()).OrderByDescending(x => x.LastModificationDate).Take(count).ToList();
        }

        /// <summary>
        /// One entry a user and role of the project's memberships; Id is the membership's id.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<ProjectMember>> GetMembers(string projectId)
        {
            var memberships = (await _client).GetTotalObjectList<ClientTypes.ProjectMembership>(
                new NameValueCollection { { "project_id", projectId } });

            return memberships
                .Where(x => x.User != null)
                .SelectMany(x => (x.Roles ?? new List<ClientTypes.MembershipRole>()).Select(r => new ProjectMember
                {
                    Id = x.Id.ToStringId(),
                    ProjectId = projectId.ToId(),
                    UserId = x.User.Id,
                    UserName = x.User.Name,
                    RoleId = r.Id,
                    RoleName = r.Name
                }))
                .ToList();
        }

        /// <summary>
        /// Adds each user to the project with the role the user carries (Redmine needs one).
        /// </summary>
        public async Task AddMembers(string projectId, User[] users)
        {
            var redmine = await _client;
            foreach (var user in users)
            {
                redmine.CreateObject(new ClientTypes.ProjectMembership
                {
                    Project = new ClientTypes.IdentifiableName { Id = projectId.ToId() },
                    User = new ClientTypes.IdentifiableName { Id = user.Id.ToId() },
                    Roles = user.RoleId == 0
                        ? new List<ClientTypes.MembershipRole>()
                        : new List<ClientTypes.MembershipRole> { new ClientTypes.MembershipRole { Id = user.RoleId } }
                });
            }
        }

        /// <summary>
        /// Removes the member's membership (all of its roles) from the project.
        /// </summary>
        public async Task DeleteMember(ProjectMember member)
        {
            (await _client).DeleteObject<ClientTypes.ProjectMembership>(member.Id, new NameValueCollection());
        }

        /// <summary>
        /// The project's news, newest first.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<Message>> GetMessages(string projectId)
        {
            var news = (await _client).GetTotalObjectList<ClientTypes.News>(new NameValueCollection { { "project_id", projectId } });

            return news.Select(x => new Message
                {
                    Id = x.Id.ToStringId(),
                    MessageText = x.Description,
                    PostDate = x.CreatedOn.GetValueOrDefault(),
                    ProjectId = x.Project?.Id,
                    ProjectName = x.Project?.Name,
                    UserId = x.Author?.Id ?? 0,
                    UserName = x.Author?.Name
                })
                .OrderByDescending(x => x.PostDate)
                .ToList();
        }

        public Task PostMessage(string projectId, string text, string title)
        {
            throw new NotSupportedException("The Redmine API doesn't support posting project messages");
        }

        public Task DeleteMessage(Message message)
        {
            throw new NotSupportedException("The Redmine API doesn't support the removal of messages");
        }

        private static Project Mapping(ClientModel.Project project)
        {
            var modules = project.EnabledModules?.Select(x => x.name).ToList() ?? new List<string>();
            return new Project
            {
                Id = project.id.ToStringId(),
                Name = project.name,
                Description = project.Description,
                Identifier = project.Identifier,
                ProjectStatusId = ((int)project.Status).ToStringId(),
                // As the project statuses: only Closed counts as completed.
                ProjectStatusTreatAsCompleted = project.Status == ProjectStatus.Closed,
                ParentId = project.Parent == null ? null : project.Parent.id.ToStringId(),
                ParentName = project.Parent?.name,
                CreationDate = project.CreatedOn,
                LastModificationDate = project.UpdatedOn,
                IsPublic = project.IsPublic,
                IsInheritMembers = project.InheritMembers,
                Modules = modules,
                Trackers = project.Trackers?.Select(x => x.id.ToStringId()).ToList() ?? new List<string>(),
                HasTaskTracking = modules.Contains("issue_tracking"),
                HasTimeTracking = modules.Contains("time_tracking"),
                HasFileTracking = modules.Contains("files")
            };
        }
    }
}
