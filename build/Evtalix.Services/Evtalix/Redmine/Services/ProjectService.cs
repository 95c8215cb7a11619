using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using Evtalix.Model;
using Evtalix.Model.Base;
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
            Members = new ProjectMembers(client);
            Messages = new ProjectMessages(client);
            Files = new ProjectFiles();
        }

        /// <summary>
        /// The memberships of projects (RedmineConnection.ProjectDetails reaches them as Account.Members).
        /// </summary>
        public ProjectMembers Members { get; }

        public ProjectMessages Messages { get; }

        /// <summary>
        /// The files of projects (also Account.Files).
        /// </summary>
        public ProjectFiles Files { get; }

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
        /// Removes the member's membership (all of its roles) from the project.
        /// </summary>
        public async Task DeleteMember(ProjectMember member)
        {
            (await _client).DeleteObject<ClientTypes.ProjectMembership>(member.Id, new NameValueCollection());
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

    /// <summary>
    /// Members of projects: a user added to a project (its membership), a membership removed.
    /// </summary>
    public class ProjectMembers
    {
        private readonly AsyncLazy<RedmineManager> _client;

        public ProjectMembers(AsyncLazy<RedmineManager> client)
        {
            _client = client;
        }

        /// <summary>
        /// Adds the user with no role: the callers give none, and Redmine refuses a membership
        /// without one (its answer becomes the exception).
        /// </summary>
        public async Task Add(string projectId, string userId)
        {
            (await _client).CreateObject(new ClientTypes.ProjectMembership
            {
                Project = new ClientTypes.IdentifiableName { Id = projectId.ToId() },
                User = new ClientTypes.IdentifiableName { Id = userId.ToId() },
                Roles = new List<ClientTypes.MembershipRole>()
            });
        }

        /// <summary>
        /// Removes the membership (all of its roles); Redmine finds it by its id alone.
        /// </summary>
        public async Task Remove(string projectId, string membershipId)
        {
            (await _client).DeleteObject<ClientTypes.ProjectMembership>(membershipId, new NameValueCollection());
        }
    }

    /// <summary>
    /// The messages of projects: Redmine's news of the project.
    /// </summary>
    public class ProjectMessages
    {
        private readonly AsyncLazy<RedmineManager> _client;

        public ProjectMessages(AsyncLazy<RedmineManager> client)
        {
            _client = client;
        }

        /// <summary>
        /// The project's news, newest first.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<Message>> GetAllForProjectAsync(Project project)
        {
            var news = (await _client).GetTotalObjectList<ClientTypes.News>(new NameValueCollection { { "project_id", project.Id } });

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

        /// <summary>
        /// Posts the message as news of its project, or changes the news it is. Redmine asks a
        /// title of at most 60 characters: the text's first line, cut there.
        /// </summary>
        public async Task Upsert(Message message)
        {
            var title = (message.MessageText ?? string.Empty).Split('\n')[0].Trim();
            var news = new ClientTypes.News
            {
                Project = new ClientTypes.IdentifiableName { Id = message.ProjectId ?? 0 },
                Title = title.Length > 60 ? title.Substring(0, 60) : title,
                Description = message.MessageText
            };

            var redmine = await _client;
            if (message.Id.IsEmptyId())
                redmine.CreateObject(news);
            else
                redmine.UpdateObject(message.Id, news);
        }

        public Task Delete(string id)
        {
            throw new NotSupportedException("The Redmine API doesn't support the removal of messages");
        }
    }

    /// <summary>
    /// The files of projects. The Redmine API takes attachments only on tasks: a project lists
    /// none and none is removed, as AttachmentService answers.
    /// </summary>
    public class ProjectFiles
    {
        public System.Threading.Tasks.Task<IList<Attachment>> GetAll(string projectId)
        {
            return System.Threading.Tasks.Task.FromResult<IList<Attachment>>(NotSupportedList<Attachment>.GetEmpty());
        }

        public Task Delete(string id)
        {
            throw new NotSupportedException("The Redmine API doesn't support the removal of attachments");
        }
    }
}
