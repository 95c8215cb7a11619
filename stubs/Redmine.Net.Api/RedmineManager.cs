// Stand-in for redmine-net-api's RedmineManager: the calls of the Redmine services, each a request to
// Redmine's REST API in JSON through HttpClient (the API key in the X-Redmine-API-Key header). The calls
// are synchronous, as the services use them. A non-success answer throws RedmineException, unless the
// message handler passed in has already thrown its own exception for it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Redmine.Net.Api.Extentions;
using Redmine.Net.Api.Types;
using Version = Redmine.Net.Api.Types.Version;

namespace Redmine.Net.Api
{
    public class RedmineException : Exception
    {
        public RedmineException(string message) : base(message)
        {
        }

        public RedmineException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class RedmineManager
    {
        private const int PageSize = 100;

        /// <summary>
        /// Path, key of a list and key of one object, by type. "{project_id}" in a path is taken
        /// from the filters (memberships and versions are listed per project).
        /// </summary>
        private static readonly Dictionary<Type, (string List, string Item, string ListKey, string ItemKey)> Resources =
            new Dictionary<Type, (string, string, string, string)>
            {
                // A type outside this table makes the lookup throw KeyNotFoundException in every
                // call. The library also serves further types, such as trackers, issue categories
                // and issue relations.
                [typeof(Issue)] = ("issues", "issues", "issues", "issue"),
                [typeof(Project)] = ("projects", "projects", "projects", "project"),
                [typeof(User)] = ("users", "users", "users", "user"),
                [typeof(TimeEntry)] = ("time_entries", "time_entries", "time_entries", "time_entry"),
                [typeof(TimeEntryActivity)] = ("enumerations/time_entry_activities", "enumerations/time_entry_activities", "time_entry_activities", "time_entry_activity"),
                [typeof(IssuePriority)] = ("enumerations/issue_priorities", "enumerations/issue_priorities", "issue_priorities", "issue_priority"),
                [typeof(IssueStatus)] = ("issue_statuses", "issue_statuses", "issue_statuses", "issue_status"),
                [typeof(CustomField)] = ("custom_fields", "custom_fields", "custom_fields", "custom_field"),
                [typeof(ProjectMembership)] = ("projects/{project_id}/memberships", "memberships", "memberships", "membership"),
                [typeof(Version)] = ("projects/{project_id}/versions", "versions", "versions", "version"),
                [typeof(Group)] = ("groups", "groups", "groups", "group"),
                [typeof(Role)] = ("roles", "roles", "roles", "role"),
                [typeof(Query)] = ("queries", "queries", "queries", "query"),
                [typeof(News)] = ("news", "news", "news", "news"),
                [typeof(Attachment)] = ("attachments", "attachments", "attachments", "attachment")
            };

        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        });

        private readonly Uri _host;
        private readonly string _apiKey;
        private readonly HttpClient _http;

        /// <param name="host">The Redmine root, e.g. https://redmine.example/.</param>
        /// <param name="apiKey">The user's API key.</param>
        /// <param name="handler">Sends the requests (the caller's logging and error mapping); a plain HttpClientHandler when null.</param>
        public RedmineManager(string host, string apiKey, HttpMessageHandler handler = null)
        {
            // The library's RedmineManager talks XML by default through a WebClient and takes
            // options for the format, certificate checking and a proxy. This one always speaks
            // JSON over HttpClient and takes a message handler instead.
            _host = new Uri(host.TrimEnd('/') + "/");
            _apiKey = apiKey;
            _http = new HttpClient(handler ?? new HttpClientHandler());
        }

        public T GetObject<T>(string id, NameValueCollection parameters) where T : class, new()
        {
            var resource = Resources[typeof(T)];
            var root = Send(HttpMethod.Get, $"{resource.Item}/{id}.json", parameters, null);
            return root[resource.ItemKey]?.ToObject<T>(Serializer);
        }

        /// <summary>One page: the offset and limit of the filters, else Redmine's first page.</summary>
        public List<T> GetObjectList<T>(NameValueCollection parameters) where T : class, new()
        {
            return GetObjectList<T>(parameters, out _);
        }

        public List<T> GetObjectList<T>(NameValueCollection parameters, out int totalCount) where T : class, new()
        {
            var resource = Resources[typeof(T)];
            var query = new NameValueCollection(parameters ?? new NameValueCollection());
            var path = resource.List;
            if (path.Contains("{project_id}"))
            {
                path = path.Replace("{project_id}", query["project_id"]);
                query.Remove("project_id");
            }

            var root = Send(HttpMethod.Get, path + ".json", query, null);
            var list = root[resource.ListKey]?.ToObject<List<T>>(Serializer) ?? new List<T>();
            totalCount = (int?)root["total_count"] ?? list.Count;
            return list;
        }

        /// <summary>Every object the filters select, page after page from their offset.</summary>
        public List<T> GetTotalObjectList<T>(NameValueCollection parameters) where T : class, new()
        {
            var query = new NameValueCollection(parameters ?? new NameValueCollection());
            var offset = int.TryParse(query["offset"], out var o) ? o : 0;
            var limit = int.TryParse(query["limit"], out var l) && l > 0 ? l : PageSize;
            var result = new List<T>();
            while (true)
            {
                query["offset"] = offset.ToString(CultureInfo.InvariantCulture);
                query["limit"] = limit.ToString(CultureInfo.InvariantCulture);
                var page = GetObjectList<T>(query, out var total);
                result.AddRange(page);
                offset += page.Count;
                if (page.Count == 0 || offset >= total)
                    return result;
            }
        }

        /// <summary>
        /// Creates the object and returns it as the server saved it (with its id). A membership is
        /// created in its project (projects/{id}/memberships.json), news too (projects/{id}/news.json).
        /// </summary>
        public T CreateObject<T>(T obj) where T : class, new()
        {
            var resource = Resources[typeof(T)];
            var path = obj is ProjectMembership membership
                ? resource.List.Replace("{project_id}", membership.Project?.Id.ToString(CultureInfo.InvariantCulture))
                : obj is News news ? $"projects/{news.Project?.Id.ToString(CultureInfo.InvariantCulture)}/news"
                : resource.Item;
            var root = Send(HttpMethod.Post, path + ".json", null, ToRequest(obj, resource.ItemKey));
            return root[resource.ItemKey]?.ToObject<T>(Serializer);
        }

        public void UpdateObject<T>(string id, T obj) where T : class, new()
        {
            var resource = Resources[typeof(T)];
            Send(HttpMethod.Put, $"{resource.Item}/{id}.json", null, ToRequest(obj, resource.ItemKey));
        }

        public void DeleteObject<T>(string id, NameValueCollection parameters) where T : class, new()
        {
            var resource = Resources[typeof(T)];
            Send(HttpMethod.Delete, $"{resource.Item}/{id}.json", parameters, null);
        }

        public User GetCurrentUser()
        {
            return Send(HttpMethod.Get, "users/current.json", null, null)["user"]?.ToObject<User>(Serializer);
        }

        /// <summary>The users of this status (and of the group, when one is given).</summary>
        public List<User> GetUsers(UserStatus userStatus, string groupId)
        {
            var filters = new NameValueCollection { { "status", ((int)userStatus).ToString(CultureInfo.InvariantCulture) } };
            if (!string.IsNullOrEmpty(groupId))
                filters.Add("group_id", groupId);
            return GetTotalObjectList<User>(filters);
        }

        public void AddWatcher(int issueId, int userId)
        {
            Send(HttpMethod.Post, $"issues/{issueId}/watchers.json", null, new JObject { ["user_id"] = userId });
        }

        public void RemoveWatcher(int issueId, int userId)
        {
            Send(HttpMethod.Delete, $"issues/{issueId}/watchers/{userId}.json", null, null);
        }

        /// <summary>The bytes at an attachment's content URL.</summary>
        public byte[] DownloadFile(string address)
        {
            using (var request = NewRequest(HttpMethod.Get, new Uri(_host, address)))
            using (var response = Run(() => _http.SendAsync(request)))
            {
                Check(request, response);
                return Run(() => response.Content.ReadAsByteArrayAsync());
            }
        }

        private JObject Send(HttpMethod method, string path, NameValueCollection query, JObject body)
        {
            var url = new Uri(_host, path).AbsoluteUri;
            var queryText = query.ToQueryString();
            if (queryText.Length > 0)
                url += "?" + queryText;

            using (var request = NewRequest(method, new Uri(url)))
            {
                if (body != null)
                    request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
                using (var response = Run(() => _http.SendAsync(request)))
                {
                    Check(request, response);
                    var text = Run(() => response.Content.ReadAsStringAsync());
                    return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                }
            }
        }

        private HttpRequestMessage NewRequest(HttpMethod method, Uri uri)
        {
            var request = new HttpRequestMessage(method, uri);
            if (!string.IsNullOrEmpty(_apiKey))
                request.Headers.Add("X-Redmine-API-Key", _apiKey);
            return request;
        }

        private static void Check(HttpRequestMessage request, HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
                return;
            var text = response.Content == null ? "" : Run(() => response.Content.ReadAsStringAsync());
            var errors = "";
            try
            {
                errors = string.Join("; ", JObject.Parse(text)["errors"]?.Values<string>() ?? new string[0]);
            }
            catch (JsonException)
            {
            }
            // Every failing status gives a plain RedmineException here. The library throws
            // subclasses of it chosen by status, such as NotFoundException for 404 and
            // UnauthorizedException for 401.
            throw new RedmineException($"{request.Method} {request.RequestUri.AbsolutePath}: {(int)response.StatusCode} {response.ReasonPhrase} {errors}".Trim());
        }

        /// <summary>Runs the HTTP call off the caller's synchronization context and waits for it.</summary>
        private static T Run<T>(Func<Task<T>> call)
        {
            try
            {
                return Task.Run(call).GetAwaiter().GetResult();
            }
            catch (HttpRequestException e)
            {
                throw new RedmineException(e.Message, e);
            }
        }

        /// <summary>
        /// The body of a create or update: {"issue": {...}} with the references as ids,
        /// {"membership": {...}} or {"time_entry": {...}}; other objects as they serialize.
        /// </summary>
        private static JObject ToRequest(object obj, string itemKey)
        {
            JObject fields;
            switch (obj)
            {
                case Issue issue:
                    fields = new JObject();
                    AddId(fields, "project_id", issue.Project);
                    AddId(fields, "tracker_id", issue.Tracker);
                    AddId(fields, "status_id", issue.Status);
                    AddId(fields, "priority_id", issue.Priority);
                    AddId(fields, "assigned_to_id", issue.AssignedTo);
                    AddId(fields, "category_id", issue.Category);
                    AddId(fields, "fixed_version_id", issue.FixedVersion);
                    AddId(fields, "parent_issue_id", issue.ParentIssue);
                    fields["subject"] = issue.Subject;
                    fields["description"] = issue.Description;
                    AddDate(fields, "start_date", issue.StartDate);
                    AddDate(fields, "due_date", issue.DueDate);
                    if (issue.DoneRatio.HasValue)
                        fields["done_ratio"] = issue.DoneRatio.Value;
                    if (issue.EstimatedHours.HasValue)
                        fields["estimated_hours"] = issue.EstimatedHours.Value;
                    fields["is_private"] = issue.IsPrivate;
                    if (issue.ActivityId.HasValue)
                        fields["activity_id"] = issue.ActivityId.Value;
                    if (issue.Notes != null)
                    {
                        fields["notes"] = issue.Notes;
                        fields["private_notes"] = issue.PrivateNotes;
                    }
                    if (issue.Uploads != null && issue.Uploads.Count > 0)
                        fields["uploads"] = JArray.FromObject(issue.Uploads, Serializer);
                    if (issue.CustomFields != null)
                        fields["custom_fields"] = new JArray(issue.CustomFields.Select(x => new JObject
                        {
                            ["id"] = x.Id,
                            ["value"] = x.Values == null || x.Values.Count == 0 ? (JToken)""
                                : x.Values.Count == 1 ? x.Values[0].Info : new JArray(x.Values.Select(v => v.Info))
                        }));
                    if (issue.Watchers != null && issue.Watchers.Count > 0)
                        fields["watcher_user_ids"] = new JArray(issue.Watchers.Select(x => x.Id));
                    break;
                case ProjectMembership membership:
                    fields = new JObject();
                    AddId(fields, "user_id", membership.User ?? membership.Group);
                    fields["role_ids"] = new JArray((membership.Roles ?? new List<MembershipRole>()).Select(x => x.Id));
                    break;
                case TimeEntry entry:
                    fields = new JObject();
                    AddId(fields, "issue_id", entry.Issue);
                    AddId(fields, "activity_id", entry.Activity);
                    AddId(fields, "user_id", entry.User);
                    AddDate(fields, "spent_on", entry.SpentOn);
                    fields["hours"] = entry.Hours;
                    fields["comments"] = entry.Comments;
                    break;
                default:
                    fields = JObject.FromObject(obj, Serializer);
                    break;
            }
            return new JObject { [itemKey] = fields };
        }

        /// <summary>A reference's id; none when it is not set (0).</summary>
        private static void AddId(JObject fields, string name, IdentifiableName reference)
        {
            if (reference != null && reference.Id != 0)
                fields[name] = reference.Id;
        }

        private static void AddDate(JObject fields, string name, DateTime? date)
        {
            if (date.HasValue)
                fields[name] = date.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
