/*
 * Supplies account-level reference data for one Redmine connection: the current user, users and
 * groups, task and project statuses, priorities, trackers, categories, versions, roles, time
 * activities, custom fields, news, saved queries, project modules, and avatar images. Most lists
 * are cached in AsyncLazy fields that Invalidate recreates, and each public getter awaits its
 * lazy, so the first caller starts the fetch and later callers share the result. Data comes from
 * the RedmineManager awaited from _client, or from the connection's REST client and shared-API
 * plugin. The private Mapping overloads turn library types into model types.
 */
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Infrastructure;
using Evtalix.Model;
using Evtalix.Model.Base;
using Evtalix.Redmine.ClientModel;
using Evtalix.Redmine.SharedApi;
using Evtalix.Resrces;
using Evtalix.Services;
using Evtalix.Services.Exceptions;
using Evtalix.Services.Redmine;
using Evtalix.SimpleAvatar;
using Gravimage;
using NLog;
using Nito.AsyncEx;
using Redmine.Net.Api;
using Redmine.Net.Api.Types;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CustomField = Evtalix.Model.CustomField;
using Group = Redmine.Net.Api.Types.Group;
using News = Evtalix.Model.News;
using Project = Redmine.Net.Api.Types.Project;
using ProjectStatus = Evtalix.Model.ProjectStatus;
using Query = Evtalix.Model.Query;
using Role = Evtalix.Model.Role;
using TaskStatus = Evtalix.Model.TaskStatus;
using Tracker = Evtalix.Redmine.ClientModel.Tracker;
using TrackerList = Evtalix.Redmine.ClientModel.TrackerList;
using Version = Redmine.Net.Api.Types.Version;
using User = Evtalix.Model.User;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Redmine.Services
{
    /// <summary>
    /// All caching is per instance, and the caches are built in the constructor through Invalidate.
    /// Calling Invalidate again replaces them, so the next reads fetch fresh data.
    /// </summary>
    public class AccountService
    {
        private static readonly ILogger _logger = LogManager.GetLogger(nameof(AccountService));

        /// <summary>
        /// Every request awaits this lazy first, so no server call is made until some method
        /// actually needs the manager.
        /// </summary>
        private readonly AsyncLazy<RedmineManager> _client;
        private readonly RedmineConnection _connection;

        /// <summary>
        /// These fields are replaced, never cleared, by Invalidate. A caller already awaiting an
        /// old lazy still receives that lazy's result.
        /// </summary>
        private AsyncLazy<IList<User>> _users;
        private AsyncLazy<IList<UserGroup>> _userGroups;
        private AsyncLazy<Avatar> _avatar;
        private AsyncLazy<IList<ProjectStatus>> _projectStatuses;
        private AsyncLazy<IList<TaskStatus>> _taskStatuses;
        private AsyncLazy<IList<Priority>> _priorities;
        private AsyncLazy<IList<TaskType>> _taskTypes;
        private AsyncLazy<IList<Role>> _roles;
        private AsyncLazy<IList<TimeActivity>> _timeentry_activities;
        private AsyncLazy<IList<CustomField>> _allIssueCustomFields;

        /// <summary>
        /// Unlike the lazies, this is an already started task, so the current-user fetch begins as
        /// soon as Invalidate runs.
        /// </summary>
        private Task<User> _currentUser;
        /// <summary>
        /// Holds the embedded default avatar bytes after the first GetEmptyAvatar call.
        /// </summary>
        private byte[] emptyAvatar;

        public AccountService(AsyncLazy<RedmineManager> client, RedmineConnection connection)
        {
            _client = client;
            _connection = connection;

            // Without this call every cache field would be null and the getters would fail when
            // awaiting them.
            Invalidate();
        }

        /// <summary>
        /// The projects' memberships and files (ProjectService's).
        /// </summary>
        public ProjectMembers Members => _connection.Projects.Members;

        public ProjectFiles Files => _connection.Projects.Files;

        /// <summary>
        /// Each lazy only records its loader here; nothing is fetched until a getter awaits it. The
        /// one exception is _currentUser, which starts at once.
        /// </summary>
        public void Invalidate()
        {
            _users = new AsyncLazy<IList<User>>(async () => await GetUserData());
            _userGroups = new AsyncLazy<IList<UserGroup>>(async () => await GetUserGroupsData());
            _avatar = new AsyncLazy<Avatar>(async () => Avatar.NewAvatar.AsRectangle());
            // Project statuses come from a library enum, so this loader runs synchronously and
            // makes no request.
            _projectStatuses = new AsyncLazy<IList<ProjectStatus>>(async () => GetProjectStatusesByEnum());
            _taskStatuses = new AsyncLazy<IList<TaskStatus>>(async () => await GetTaskStatusesInternal());
            _priorities = new AsyncLazy<IList<Priority>>(async () => await GetTaskPrioritiesInternal());
            _taskTypes = new AsyncLazy<IList<TaskType>>(async () => await GetTaskTypesInternal());
            _roles = new AsyncLazy<IList<Role>>(async () => await GetRolesInternal());
            _timeentry_activities = new AsyncLazy<IList<TimeActivity>>(async () => await GetTimeEntryActivitiesInternal());
            _allIssueCustomFields = new AsyncLazy<IList<CustomField>>(async () => await GetAllIssueCustomFieldInternal());

            _currentUser = Task.Run(async () =>
            {
                var user = (await _client).GetCurrentUser();

                var dto = new User
                {
                    Id = user.Id.ToStringId(),
                    Name = $"{user.FirstName} {user.LastName}",
                    FirstName = user.FirstName,
                    LastName = user.LastName,
                    EMail = user.Email,
                    Login = user.Login
                };

                // The plugin config decides the avatar source. When ApiEnabled is false, Avatar is
                // left unassigned on the returned user.
                var sharedConfig = await (await _connection.Plugin).GetConfig();
                if (sharedConfig.Public.ApiEnabled)
                {
                    // Gravatar is used only when it is enabled and a default image style is
                    // configured. Otherwise the embedded empty avatar is used.
                    if (sharedConfig.Shared.GravatarDefault.IsNotNullOrEmpty() && sharedConfig.Shared.GravatarEnabled)
                    {
                        dto.Avatar = GetUserAvatarByEmail(dto.EMail, sharedConfig.Shared.GravatarDefault);
                    }
                    else
                    {
                        dto.Avatar = GetEmptyAvatar();
                    }
                }

                return dto;
            });
        }

        /// <summary>
        /// Returns the same task on every call until Invalidate runs. A fetch that failed stays
        /// failed, and every await rethrows its exception.
        /// </summary>
        public Task<User> GetCurrentUser()
        {
            return _currentUser;
        }

        public Task<byte[]> GetEmptyAvatar()
        {
            // Later calls return the cached bytes without reading the resource again.
            if (emptyAvatar != null) return Task.FromResult(emptyAvatar);

            // Copies the whole embedded resource into memory so the bytes outlive both streams.
            using (var memoryStream = new MemoryStream())
            {
                using (var avatarStream = ResourcesHelper.GetResourceAsStreamByUri(ImagesLibrary.Avatar_Uri))
                {
                    avatarStream.CopyTo(memoryStream);
                    emptyAvatar = memoryStream.ToArray();

                    return Task.FromResult(emptyAvatar);
                }
            }
        }

        /// <summary>
        /// Unlike GetEmptyAvatar, this method keeps no cache and reads the resource again on each
        /// call.
        /// </summary>
        public Task<byte[]> GetGroupAvatar()
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var avatarStream = ResourcesHelper.GetResourceAsStreamByUri(IconLibrary.Usergroup_Uri))
                {
                    avatarStream.CopyTo(memoryStream);
                    var groupAvatar = memoryStream.ToArray();

                    return Task.FromResult(groupAvatar);
                }
            }
        }

        public Task<byte[]> GetUserAvatarByEmail(string email, string gravatar)
        {
            try
            {
                // The configured style is parsed case-insensitively. If parsing fails, TryParse
                // sets the out value to the enum default, so Robohash is assigned again. For
                // example, "not-a-style" logs a warning and yields Robohash.
                Gravimage.Gravimage.DefaultImage default_image = Gravimage.Gravimage.DefaultImage.Robohash;

                if (!Enum.TryParse(gravatar, true, out default_image))
                {
                    _logger.Warn($"Cannot parse DefaultImage of Gravimage. {gravatar}");
                    default_image = Gravimage.Gravimage.DefaultImage.Robohash;
                }

                var uri = Gravimage.Gravimage.Get(email, avatarDefault: default_image);

                var client = new WebClient();
                // The download task is returned without being awaited. Network errors therefore
                // appear when the caller awaits it, not in the catch below, which only sees
                // failures in building the URI or client.
                return client.DownloadDataTaskAsync(uri);
            }
            catch
            {
                return GetEmptyAvatar();
            }
        }

        /// <summary>
        /// The link must not be null, because StartsWith runs outside the try. The only caller in
        /// this class checks for null or empty first.
        /// </summary>
        public Task<byte[]> GetUserAvatarByLink(string link)
        {
            if (link.StartsWith("//"))
            {
                link = "http:" + link;
            }

            try
            {
                // Only absolute http or https links are downloaded. Relative paths, other schemes
                // and unparsable strings fall through to the empty avatar.
                if (Uri.TryCreate(link, UriKind.Absolute, out Uri uri))
                {
                    string scheme = uri.Scheme.ToLower();
                    if (scheme == "http" || scheme == "https")
                    {
                        var client = new WebClient();
                        return client.DownloadDataTaskAsync(link);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error while download avatar");
            }

            return GetEmptyAvatar();
        }

        public async Task<IList<ProjectStatus>> GetProjectStatuses()
        {
            return await _projectStatuses;
        }

        /// <summary>
        /// Creates one status per enum value. The Id is the numeric value, the Name is the enum
        /// member name ("G" format), and only Closed counts as completed.
        /// </summary>
        private IList<ProjectStatus> GetProjectStatusesByEnum()
        {
            return Enum.GetValues(typeof(global::Redmine.Net.Api.Types.ProjectStatus))
                .Cast<global::Redmine.Net.Api.Types.ProjectStatus>()
                .Select(x => new ProjectStatus
                {
                    Id = ((int) x).ToStringId(),
                    Name = x.ToString("G"),
                    TreatAsCompleted = x == global::Redmine.Net.Api.Types.ProjectStatus.Closed,
                }).ToList();
        }

        public async Task<IList<TaskStatus>> GetTaskStatuses()
        {
            return await _taskStatuses;
        }

        private async Task<IList<TaskStatus>> GetTaskStatusesInternal()
        {
            // Fetches every page of issue statuses without filters, so the cache holds the
            // server's full list.
            var all = (await _client).GetTotalObjectList<IssueStatus>(new NameValueCollection());

            var result = all.Select(x => new TaskStatus()
            {
                Id = x.Id.ToStringId(),
                Name = x.Name,
                IsDefault = x.IsDefault,
                TreatAsCompleted = x.IsClosed
            }).ToList();

            return result;
        }

        public async Task<(IList<ItemVersion>, ItemVersion defaultVersion)> GetItemVersions(string projectId)
        {
            // An empty project id returns an empty list and a null default without contacting the
            // server.
            if (projectId.IsEmptyId())
            {
                return (new List<ItemVersion>(), null);
            }

            try
            {
                var filters = new NameValueCollection {{"project_id", projectId}};

                var redmine = await _client;
                var version = redmine.GetTotalObjectList<Version>(filters);

                var versions = version.Select(x => new ItemVersion
                    {
                        Id = x.Id.ToStringId(),
                        Name = x.Name,
                        Description = x.Description,
                        DueDate = x.DueDate,
                        IsOpen = x.Status == VersionStatus.open
                    })
                    .ToList();

                // The project is fetched separately only to read its DefaultVersion.
                // SingleOrDefault yields null when no listed version matches, and throws if two
                // versions share that id.
                redmine = await _client;
                var project = redmine.GetObject<Project>(projectId, new NameValueCollection());
                var defaultVersion =
                    versions.SingleOrDefault(x => x.Id == (project.DefaultVersion?.Id).ToStringId());

                return (versions, defaultVersion);
            }
            catch (ForbiddenException ex)
            {
                _logger.Warn(ex);
            }

            return (new List<ItemVersion>(), null);
        }

        public async Task<IList<Priority>> GetTaskPriorities()
        {
            return await _priorities;
        }

        private async Task<IList<Priority>> GetTaskPrioritiesInternal()
        {
            // Post-decrement gives the first priority 0, the second -1, the third -2, and so on.
            // PriorityOrder therefore decreases in the order the server lists the priorities.
            int sortOrder = 0;

            var result = (await _client).GetTotalObjectList<IssuePriority>(new NameValueCollection());

            var list = result.Select(x => new Priority()
            {
                Id = x.Id.ToStringId(),
                Name = x.Name,
                IsDefault = x.IsDefault,
                PriorityOrder = sortOrder--
            }).ToList();

            return list;
        }

        public async Task<IList<Portfolio>> GetPortfolios()
        {
            // Returns the NotSupportedList empty instance instead of querying the server.
            return await Task.Run(() => NotSupportedList<Portfolio>.GetEmpty());
        }

        public async Task<IList<TaskType>> GetTaskTypes(string projectId = null)
        {
            // Without a project, this returns the cached global tracker list, which includes
            // default statuses. With a project, it fetches only that project's trackers, and those
            // carry no default-status fields.
            if (projectId.IsEmptyId())
            {
                return await _taskTypes;
            }

            var redmine = await _client;

            var filters = new NameValueCollection {{"include", "trackers"}};
            var project = redmine.GetObject<Project>(projectId, filters);

            var result = project.Trackers.Select(x =>
                    new TaskType
                    {
                        Id = x.Id.ToStringId(),
                        Name = x.Name
                    }
                ).ToList();

            return result;
        }

        private async Task<IList<TaskType>> GetTaskTypesInternal()
        {
            // The global tracker list comes through the REST client's TrackerList model rather
            // than RedmineManager. A tracker without a default status gets DefaultStatusId 0 and a
            // null name.
            var array = await _connection.RestClient.Get<TrackerList>();

            var result = array.Trackers.Select(x =>
                new TaskType()
                {
                    Id = x.Id.ToString(),
                    Name = x.Name,
                    DefaultStatusId = x.DefaultStatus?.Id ?? 0,
                    DefaultStatusName = x.DefaultStatus?.Name
                }
            ).ToList();

            return result;
        }

        public async Task<IList<Category>> GetTaskCategories(string projectId)
        {
            // An empty project id returns an empty list without a request.
            if (projectId.IsEmptyId())
            {
                return new List<Category>();
            }

            var filters = new NameValueCollection {{"include", "issue_categories"}};
            var redmine = await _client;

            var categories = redmine.GetObject<Project>(projectId, filters);

            var result = categories.IssueCategories.Select(x =>
                new Category()
                {
                    Id = x.Id.ToStringId(),
                    Name = x.Name
                }).ToList();

            return result;
        }

        public async Task<Priority> GetDefaultPriority()
        {
            var priorities = await _priorities;
            // Returns null when no priority is marked as default.
            return priorities.FirstOrDefault(x => x.IsDefault);
        }

        /// <summary>
        /// The tracker's own default status wins, then the status marked default, then the fallback
        /// chain below. Example: statuses New (default), In Progress and Closed (completed), with
        /// the tracker's DefaultStatusId pointing at In Progress: the result is In Progress. If the
        /// tracker is unknown, the result is New.
        /// </summary>
        public async Task<TaskStatus> GetDefaultTaskStatus(int typeId)
        {
            var statuses = await _taskStatuses;

            var statusD = statuses.ToList();
            var def = statusD.FirstOrDefault(x => x.IsDefault);

            var allTracker = await _taskTypes;
            // SingleOrDefault throws if two cached trackers parse to the same id.
            var tracker = allTracker.SingleOrDefault(x => x.Id.ToId() == typeId);

            if (tracker == null)
            {
                _logger.Warn($"Cannot found tracker for '{typeId}'");
            }

            if (tracker != null && tracker.DefaultStatusId.IsNotEmptyId())
            {
                def = statusD.SingleOrDefault(x => x.Id.ToId() == tracker.DefaultStatusId) ?? def;
            }

            if (def == null)
            {
                _logger.Warn($"Cannot found default status for '{tracker?.Name}'");
            }

            // Fallback order: an open status named "New", then any open status, then any status
            // named "New", then the first status. First throws when the status list is empty.
            return def ??
                   statusD.FirstOrDefault(x =>
                       !x.TreatAsCompleted && x.Name == "New") ??
                   statusD.FirstOrDefault(x => !x.TreatAsCompleted) ??
                   statusD.FirstOrDefault(x => x.Name == "New") ??
                   statusD.First();
        }

        /// <summary>
        /// Prefers a completed status that is also default, then any completed status, then one
        /// named "Closed". Only if none of these exists does it fall back to the open default for
        /// the tracker, so typeId matters only in that last case.
        /// </summary>
        public async Task<TaskStatus> GetDefaultClosedTaskStatus(int typeId)
        {
            var all = await _taskStatuses;

            var result = all.ToList();

            var defaultClosed = result.FirstOrDefault(x => x.TreatAsCompleted && x.IsDefault)
                                ?? result.FirstOrDefault(x => x.TreatAsCompleted)
                                ?? result.FirstOrDefault(x => x.Name == "Closed")
                                ?? await GetDefaultTaskStatus(typeId);

            return defaultClosed;
        }

        public async Task<ProjectStatus> GetDefaultProjectStatus()
        {
            int id = 1;
            var statuses = await _projectStatuses;
            // Single throws unless exactly one enum-derived status has the numeric id 1.
            return statuses.Single(x => x.Id.ToId() == id);
        }

        public async Task<IList<User>> GetUsers()
        {
            return await _users;
        }

        /// <summary>
        /// Users come from one of three sources, tried in order: the shared-API plugin when it is
        /// enabled, the client's active-user list, and finally the members of recent projects.
        /// </summary>
        private async Task<IList<User>> GetUserData()
        {
            // Removes anyone named "Anonymous", ignoring case and surrounding spaces. For example,
            // first name "Anonymous" with an empty last name builds "Anonymous ", which trims to a
            // match.
            Func<User, bool> filterFunc = x =>
                !x.Name.Trim().Equals("Anonymous", StringComparison.InvariantCultureIgnoreCase);

            var config = await (await _connection.Plugin).GetConfig();
            if (config.Public.ApiEnabled)
            {
                try
                {
                    var apiUsers = await (await _connection.Plugin).GetUsers();

                    return apiUsers.Select(x =>
                    {
                        // Avatar source, in order: the group icon for groups, the user's avatar
                        // URL, Gravatar when it is configured and the user has an email, and
                        // otherwise the empty avatar. Only the last choice sets IsAvatarEmpty.
                        var user = Mapping(x);

                        user.IsAvatarEmpty = false;
                        if (user.IsGroup)
                        {
                            user.Avatar = GetGroupAvatar();
                        }
                        else if (x.AvatarUrl.IsNotNullOrEmpty())
                        {
                            user.Avatar = GetUserAvatarByLink(x.AvatarUrl);
                        }
                        else if (config.Shared.GravatarEnabled && config.Shared.GravatarDefault.IsNotNullOrEmpty() &&
                                 user.EMail.IsNotNullOrEmpty())
                        {
                            user.Avatar = GetUserAvatarByEmail(user.EMail, config.Shared.GravatarDefault);
                        }
                        else
                        {
                            user.Avatar = GetEmptyAvatar();
                            user.IsAvatarEmpty = true;
                        }

                        return user;
                    }).Where(filterFunc).ToList();
                }
                catch (Exception ex)
                {
                    // A plugin failure is only logged, and control continues to the client-based
                    // lookup below.
                    _logger.Error(ex, "An error on Shared API");
                }
            }

            try
            {
                // Lists active users only.
                return (await _client).GetUsers(UserStatus.STATUS_ACTIVE, null)
                    .Select(Mapping)
                    .Where(filterFunc)
                    .ToList();
            }
            catch (ForbiddenException)
            {
            }
            catch (ServiceClientException)
            {
            }
            catch
            {
                return NotSupportedList<User>.GetEmpty();
            }

            return await GetUserByProjectMembers();
        }

        public async Task<IList<UserGroup>> GetUserGroups()
        {
            return await _userGroups;
        }

        /// <summary>
        /// Lists all groups, then makes one extra request per group with include=users to get
        /// members. A group list of N entries costs N+1 requests.
        /// </summary>
        private async Task<IList<UserGroup>> GetUserGroupsData()
        {
            try
            {
                var result = new List<UserGroup>();

                var redmine = await _client;
                var groups = redmine.GetTotalObjectList<Group>(new NameValueCollection()).ToList();

                var filter = new NameValueCollection {{"include", "users"}};
                foreach (var group in groups)
                {
                    var item = (await _client).GetObject<Group>(group.Id.ToStringId(), filter);
                    result.Add(Mapping(item));
                }

                return result;
            }
            catch (ForbiddenException)
            {
            }
            catch (ServiceClientException)
            {
            }

            // Reached only after a permission refusal or client exception. Other exceptions reach
            // the caller.
            return NotSupportedList<UserGroup>.GetEmpty();
        }

        public async Task<IList<Query>> GetQueries()
        {
            var result = new List<Query>();

            // The IsEasyRedmine flag picks a REST endpoint that already returns model queries. The
            // other branch uses RedmineManager and the Query Mapping overload.
            if (_connection.IsEasyRedmine)
            {
                var easyresult = (await _connection.RestClient.GetAll<EasyRedmineQueries, EasyRedmineQuery>()).ToList();
                result.AddRange(easyresult);
            }
            else
            {
                var redmine = await _client;
                var innerresult = redmine
                    .GetTotalObjectList<global::Redmine.Net.Api.Types.Query>(new NameValueCollection())
                    .Select(Mapping)
                    .ToList();
                result.AddRange(innerresult);
            }

            return result;
        }

        /// <summary>
        /// With no lastId, every news item is returned. Otherwise only items whose numeric id is
        /// greater than lastId are returned.
        /// </summary>
        public async Task<IList<News>> GetNews(string lastId)
        {
            if (lastId.IsNullOrEmpty())
            {
                return (await _client).GetTotalObjectList<global::Redmine.Net.Api.Types.News>(new NameValueCollection())
                    .Select(Mapping)
                    .ToList();
            }

            var total = 0;
            // Reads the first page of 50, and the out parameter reports the server's total count
            // for the paging loop.
            var result = (await _client).GetObjectList<global::Redmine.Net.Api.Types.News>(new NameValueCollection {{"limit", 50.ToString()}}, out total)
                                        .Select(Mapping)
                                        .ToList();

            if (result.All(x => x.Id.ToId() != lastId.ToId()))
            {
                // Fetches further pages at offsets 50, 100, and so on until a page contains lastId
                // or the pages run out. A total of 120 gives 2.4, so i runs 1 and 2. A total of
                // 100 gives 2.0, so only offset 50 is read.
                for (int i = 1; i < total / 50f; i++)
                {
                    var items = await GetPagedNews(i*50, 50);
                    result = result.Union(items).ToList();

                    if (items.Any(x => x.Id.ToId() == lastId.ToId())) break;
                }
            }


            return result.Where(x => x.Id.ToId() > lastId.ToId()).ToList();
        }

        public async Task<IList<News>> GetPagedNews(int offset, int limit)
        {
            return (await _client).GetObjectList<global::Redmine.Net.Api.Types.News>(new NameValueCollection
                {{"offset", offset.ToString()}, {"limit", limit.ToString()}})
                .Select(Mapping)
                .ToList();
        }

        /// <summary>
        /// The trailing slash is trimmed from the application root so the project link gets exactly
        /// one slash before "projects". A missing creation date becomes the default DateTime.
        /// </summary>
        private News Mapping(global::Redmine.Net.Api.Types.News news)
        {
            string url = _connection.AccountInfo.ApplicationRoot.TrimEnd('/');

            return new News()
            {
                Id = news.Id.ToStringId(),
                Title = news.Title,
                Summary = news.Summary,
                Description = news.Description,
                PostDate = news.CreatedOn.GetValueOrDefault(),

                UserId = news.Author.Id,
                UserName = news.Author.Name,

                ProjectId = news.Project.Id,
                ProjectName = news.Project.Name,
                ProjectLink = new Uri($"{url}/projects/{news.Project.Id}"),

                Name = news.Project.Name
            };
        }

        /// <summary>
        /// Users is null when the group was fetched without members. ToDictionary throws if two
        /// members share an id.
        /// </summary>
        private UserGroup Mapping(Group x)
        {
            var baseModel = new UserGroup()
            {
                Id = x.Id.ToStringId(),
                Name = x.Name,
                Users = x.Users?.ToDictionary(k => k.Id, n => n.Name)
            };

            return baseModel;
        }

        /// <summary>
        /// Name joins first and last name with a space, so an empty part still leaves a space in
        /// it.
        /// </summary>
        private User Mapping(global::Redmine.Net.Api.Types.User x)
        {
            var baseModel = new User()
            {
                Id = x.Id.ToStringId(),
                Name = $"{x.FirstName} {x.LastName}",
                FirstName = x.FirstName,
                LastName = x.LastName,
                Login = x.Login,
                EMail = x.Email,
            };

            return baseModel;
        }

        private User Mapping(UserEx x)
        {
            var baseModel = new User()
            {
                Id = x.Id.ToStringId(),
                Name = $"{x.FirstName} {x.LastName}",
                FirstName = x.FirstName,
                LastName = x.LastName,
                Login = x.Login,
                EMail = x.Email,
            };

            return baseModel;
        }

        /// <summary>
        /// A query with no project gets the default value of ProjectId.
        /// </summary>
        private Query Mapping(global::Redmine.Net.Api.Types.Query query)
        {
            var baseModel = new Query()
            {
                Id = query.Id.ToStringId(),
                Name = query.Name,
                IsPublic = query.IsPublic,
                ProjectId = query.ProjectId.GetValueOrDefault()
            };

            return baseModel;
        }

        /// <summary>
        /// Fallback user list built from the members of the projects returned by
        /// GetLastProjects(13), keyed by numeric user id. A user found in several projects keeps
        /// the first record seen, with the roles from later projects added to its Roles.
        /// </summary>
        private async Task<IList<User>> GetUserByProjectMembers()
        {
            var projects = await _connection.Projects.GetLastProjects(13);

            var list = new ConcurrentDictionary<int, User>();
            foreach (var project in projects)
            {
                var x = await _connection.Projects.GetMembers(project.Id);

                // Example: user 5 is Developer in project A and Manager in project B. The result
                // is one entry whose Roles holds both, while RoleId and RoleName stay Developer.
                x.Select(m => new User()
                    {
                        Id = m.UserId.ToStringId(),
                        Name = m.UserName,
                        RoleName = m.RoleName,
                        RoleId = m.RoleId,
                        EMail = m.UserEmail
                    })
                    .ForEach(i =>
                    {
                        i.Roles = new Dictionary<int, string>();
                        if (i.RoleId.IsNotEmptyId() && i.RoleName != null)
                        {
                            i.Roles.Add(i.RoleId, i.RoleName);
                        }

                        list.AddOrUpdate(i.Id.ToId(), i, (j, rles) =>
                        {
                            // A member row without a usable role leaves the existing entry
                            // unchanged.
                            if (!i.RoleId.IsNotEmptyId() || i.RoleName == null)
                            {
                                return rles;
                            }

                            if (!rles.Roles.ContainsKey(i.RoleId))
                            {
                                rles.Roles.Add(i.RoleId, i.RoleName);
                            }

                            return rles;
                        });
                    });
            }

            var user = await GetCurrentUser();
            // The current user is added only if absent. An existing entry, with its collected
            // roles, is kept.
            list.AddOrUpdate(user.Id.ToId(), user, (i, rles) => { return rles; });

            return list.Values.ToList();
        }

        public async Task<IList<Customer>> GetCustomers()
        {
            // Returns the NotSupportedList empty instance instead of querying the server.
            return await Task.Run(() => NotSupportedList<Customer>.GetEmpty());
        }

        public async Task<IList<Role>> GetRoles()
        {
            return await _roles;
        }

        public async Task<IList<TimeActivity>> GetTimeEntryActivities()
        {
            return await _timeentry_activities;
        }

        private async Task<IList<TimeActivity>> GetTimeEntryActivitiesInternal()
        {
            // Time entry activities come through the REST client's TimeEntryActivities model, not
            // RedmineManager.
            var activity = await _connection.RestClient.Get<TimeEntryActivities>();

            var result = activity.Activities.Select(x => new TimeActivity()
            {
                Id = x.Id.ToStringId(),
                IsDefault = x.IsDefault,
                Name = x.Name
            }).ToList();

            return result;
        }

        public async Task<IList<CustomField>> GetAllIssueCustomField()
        {
            return await _allIssueCustomFields;
        }

        private async Task<IList<CustomField>> GetAllIssueCustomFieldInternal()
        {
            // Null arguments request the issue custom fields without narrowing them.
            return await _connection.Tasks.GeIssueCustomFields(null, null);
        }

        /// <summary>
        /// Returns all roles, plus role "1" fetched on its own, marked as the non-member role and
        /// placed first.
        /// </summary>
        private async Task<IList<Role>> GetRolesInternal()
        {
            var redmine = await _client;
            var result = redmine.GetTotalObjectList<global::Redmine.Net.Api.Types.Role>(new NameValueCollection())
                .Select(Mapping).ToList();

            redmine = await _client;
            var other = Mapping(redmine.GetObject<global::Redmine.Net.Api.Types.Role>("1", new NameValueCollection()));
            other.IsNonMemberRole = true;

            result.Insert(0, other);

            return result;
        }

        /// <summary>
        /// Starts from ten fixed modules with ids 0 to 9. Extra names are appended only when they
        /// match no existing ModuleId or Name. Example: with other = ["wiki", "agile"], "wiki"
        /// matches a ModuleId and is skipped, while "agile" is added with that Name and ModuleId
        /// and no Id.
        /// </summary>
        public IList<ProjectModule> GetModules(IEnumerable<string> other = null)
        {
            var list = new List<ProjectModule>
            {
                new ProjectModule
                {
                    Name = "Issue tracking",
                    Id = 0.ToStringId(),
                    ModuleId = "issue_tracking"
                },
                new ProjectModule
                {
                    Name = "Time tracking",
                    Id = 1.ToStringId(),
                    ModuleId = "time_tracking"
                },
                new ProjectModule
                {
                    Name = "News",
                    Id = 2.ToStringId(),
                    ModuleId = "news"
                },
                new ProjectModule
                {
                    Name = "Documents",
                    Id = 3.ToStringId(),
                    ModuleId = "documents"
                },
                new ProjectModule
                {
                    Name = "Files",
                    Id = 4.ToStringId(),
                    ModuleId = "files"
                },
                new ProjectModule
                {
                    Name = "Wiki",
                    Id = 5.ToStringId(),
                    ModuleId = "wiki"
                },
                new ProjectModule
                {
                    Name = "Repository",
                    Id = 6.ToStringId(),
                    ModuleId = "repository"
                },
                new ProjectModule
                {
                    Name = "Forums",
                    Id = 7.ToStringId(),
                    ModuleId = "boards"
                },
                new ProjectModule
                {
                    Name = "Calendar",
                    Id = 8.ToStringId(),
                    ModuleId = "calendar"
                },
                new ProjectModule
                {
                    Name = "Gantt",
                    Id = 9.ToStringId(),
                    ModuleId = "gantt"
                }
            };

            if (other == null)
            {
                return list;
            }

            foreach (var item in other.ToList())
            {
                if (list.All(x => x.ModuleId != item && x.Name != item))
                {
                    list.Add(new ProjectModule() {Name = item, ModuleId = item});
                }
            }

            return list;
        }

        public Role Mapping(global::Redmine.Net.Api.Types.Role role)
        {
            var result = new Role()
            {
                Id = role.Id.ToStringId(),
                Name = role.Name,
            };

            // When the role has no permissions, the four permission objects and the Permissions
            // list are left unset.
            if (role.Permissions != null)
            {
                result.TasksPermission = Mapping("issues", role.Permissions);
                result.ProjectsPermission = Mapping("project", role.Permissions);
                result.TimeLogsPermission = Mapping("time_entries", role.Permissions);
                result.MessagesPermission = Mapping("messages", role.Permissions);

                // Time-log add rights come from the "log_time" permission instead of
                // "add_time_entries". Viewing messages is always allowed.
                result.TimeLogsPermission.CanAdd = role.Permissions.Any(x => x.Info == "log_time");
                result.MessagesPermission.CanView = true;
                result.Permissions = role.Permissions.Select(x => x.Info).ToList();
            }

            return result;
        }

        /// <summary>
        /// Builds each permission name from the entity name. For example, "issues" checks
        /// add_issues, edit_issues, delete_issues and view_issues.
        /// </summary>
        public EntityPermission Mapping(string entityName, IList<Permission> permissions)
        {
            return new EntityPermission()
            {
                CanAdd = permissions.Any(x => x.Info == $"add_{entityName}"),
                CanEdit = permissions.Any(x => x.Info == $"edit_{entityName}"),
                CanDelete = permissions.Any(x => x.Info == $"delete_{entityName}"),
                CanView = permissions.Any(x => x.Info == $"view_{entityName}"),
            };
        }
    }
}
