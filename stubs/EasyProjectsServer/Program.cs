// Stand-in for the Easy Projects server, which can't be had: an HttpListener program serving the
// rest/v1 resources and the web paths that EpRestApi and EasyProjectsConnection call, with the
// OData $filter/$orderby/$skip/$top the client builds. The data is kept in memory, loaded from a
// JSON seed file ("account", "files" and one array per resource) and changed by POST/PUT/DELETE.
// Requests must carry a seed user's Login and Password (Basic) or the .ASPHAUTH cookie that
// Login/Login sets; else the answer is 401. An unknown id or path answers 404.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EasyProjectsServer
{
    /// <summary>
    /// Requests run one at a time: Accept re-arms the listener, then runs Handle under a lock on
    /// the seed, so the store and session table see one request at once, and an exception from
    /// Handle becomes a plain-text 500. Handle tries routes in a fixed order (sign-in forms,
    /// session check, special page and task paths, then the rest pattern), so an earlier match
    /// never reaches the generic list and item code. Lists pass through List and then Select, whose
    /// filter parser and Comparer rank nulls, numbers, booleans, dates and strings in turn. Add
    /// gives each new item an id one past the current maximum.
    /// </summary>
    public class Program
    {
        /// <summary>The resources kept as lists, with the id property of their items.</summary>
        private static readonly Dictionary<string, string> Keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["activities"] = "TaskID", ["projects"] = "ProjectID", ["users"] = "UserID", ["customers"] = "CustomerID",
            ["calendar"] = "EventID", ["inner/Events"] = "EventID", ["messages"] = "MessageID", ["roles"] = "RoleID",
            ["projectstatuses"] = "ProjectStatusID", ["taskstatuses"] = "TaskStatusID", ["priority"] = "PriorityID",
            ["categories"] = "CategoryID", ["portfolios"] = "PortfolioID", ["timelogs"] = "TimeEntryID",
            ["projects-members"] = "ProjectMemberID", ["activities-assignees"] = "TaskAssigneeID",
            ["attachments"] = "TaskAttachmentID", ["projects-attachments"] = "ProjectAttachmentID",
            ["inner/WorkflowEvents"] = "WorkflowEventID", ["inner/TaskTypes"] = "TaskTypeID", ["inner/customfields"] = "FieldID",
            ["v2/customfieldvalues"] = "FieldValueID", ["v2/customfieldrestrictions"] = "FieldRestrictionID"
        };

        private static readonly JsonSerializerSettings Json = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        private readonly JObject _seed;
        private readonly Dictionary<string, JObject> _sessions = new Dictionary<string, JObject>();

        private Program(string seedPath)
        {
            _seed = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(seedPath), Json);
        }

        /// <summary>Loads the seed and listens on 127.0.0.1 at the given port, or a free one; returns the address.</summary>
        public static string Start(string seedPath, int port = 0)
        {
            var server = new Program(seedPath);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            listener.BeginGetContext(server.Accept, listener);
            return $"http://127.0.0.1:{port}";
        }

        public static void Main(string[] args)
        {
            Console.WriteLine(Start(args[0], args.Length > 1 ? int.Parse(args[1]) : 0));
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
        }

        private void Accept(IAsyncResult result)
        {
            var listener = (HttpListener)result.AsyncState;
            var context = listener.EndGetContext(result);
            listener.BeginGetContext(Accept, listener);
            try
            {
                lock (_seed)
                    Handle(context);
            }
            catch (Exception e)
            {
                try
                {
                    Send(context, 500, e.Message, "text/plain");
                }
                catch (Exception)
                {
                    // The answer had already started.
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var method = request.HttpMethod;
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/');
            var query = Query(request.Url.Query.TrimStart('?'));
            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }

            if (path == "Login/Login" && method == "POST")
            {
                var form = Query(Encoding.UTF8.GetString(body).Replace('+', ' '));
                var user = FindUser(form["login"].FirstOrDefault(), form["password"].FirstOrDefault());
                if (user == null)
                {
                    Send(context, 401, null);
                    return;
                }
                var token = Guid.NewGuid().ToString("N");
                _sessions[token] = user;
                context.Response.Cookies.Add(new Cookie(".ASPHAUTH", token, "/"));
                Send(context, 200, "Signed in.", "text/html");
                return;
            }

            if (path == "rest/v1/authentication" && method == "POST")
            {
                var form = Query(Encoding.UTF8.GetString(body).Replace('+', ' '));
                var known = FindUser(form["username"].FirstOrDefault(), form["password"].FirstOrDefault()) != null;
                Send(context, known ? 200 : 401, null);
                return;
            }

            var current = SignedIn(request);
            if (current == null)
            {
                Send(context, 401, null);
                return;
            }
            var userId = (int)current["UserID"];

            if (path == "activities" && method == "GET")
            {
                // The page the form token cookies come from; they go back as a header on posts.
                var formToken = Guid.NewGuid().ToString("N");
                context.Response.Headers.Add("Set-Cookie", $"__RV_FormToken={formToken}; path=/");
                context.Response.Headers.Add("Set-Cookie", $"__RequestVerificationToken={formToken}; path=/");
                Send(context, 200, "<html></html>", "text/html");
                return;
            }

            if (path == "MessageBoard/GetMessageBoardData" || path == "TaskDetails/GetDetails")
            {
                var formToken = request.Cookies["__RV_FormToken"]?.Value;
                if (formToken == null || request.Headers["__RequestVerificationToken"] != formToken)
                {
                    Send(context, 403, null);
                    return;
                }
                var asked = Parse(body);
                var board = Board((int)(asked["TaskId"] ?? asked["request"]["Id"]));
                Send(context, 200, path.StartsWith("Task") ? new JObject { ["MessageBoardModel"] = board } : board);
                return;
            }

            var done = Regex.Match(path, @"^api/v1/tasks/(\d+)/(done|resume)$");
            if (done.Success && method == "POST")
            {
                var task = Find("activities", int.Parse(done.Groups[1].Value));
                if (task == null)
                {
                    Send(context, 404, null);
                    return;
                }
                var members = Items("projects-members").Where(m => (int)m["UserID"] == userId).Select(m => (int)m["ProjectMemberID"]).ToList();
                foreach (var assignee in Items("activities-assignees").Where(a => (int)a["TaskID"] == (int)task["TaskID"] && members.Contains((int)a["ProjectMemberID"])))
                    assignee["WorkIsDone"] = done.Groups[2].Value == "done";
                Send(context, 200, null);
                return;
            }

            if (path == "ImagePage.aspx" || path == "Common.ashx/CompanyLogo")
            {
                SendFile(context, path == "ImagePage.aspx" ? $"ImagePage.aspx?t={query["t"].FirstOrDefault()}&id={query["id"].FirstOrDefault()}" : path);
                return;
            }

            var rest = Regex.Match(path, @"^rest/(?:v1/)?(.+?)(?:/(\d+)(?:/(\w+))?)?$");
            if (!rest.Success)
            {
                Send(context, 404, null);
                return;
            }
            var resource = rest.Groups[1].Value;
            var id = rest.Groups[2].Success ? int.Parse(rest.Groups[2].Value) : (int?)null;
            var sub = rest.Groups[3].Value;

            switch (resource)
            {
                case "system/tryconnect":
                    Send(context, 200, new JObject());
                    return;
                case "system/currentuser":
                    Send(context, 200, current);
                    return;
                case "system/account":
                    Send(context, 200, _seed["account"]);
                    return;
            }

            if (method == "GET" && id == null)
            {
                var list = List(resource, userId);
                if (list == null)
                    Send(context, 404, null);
                else
                    Send(context, 200, new JArray(Select(list, query)));
                return;
            }

            if (sub == "download" && method == "GET")
            {
                SendFile(context, path.Substring("rest/v1/".Length));
                return;
            }

            if (sub == "upload" && method == "POST" && (resource == "activities" || resource == "projects"))
            {
                var owner = resource == "activities" ? "TaskID" : "ProjectID";
                if (Find(resource, id.Value) == null)
                {
                    Send(context, 404, null);
                    return;
                }
                var file = ReadFile(request.ContentType, body);
                var message = Add("messages", new JObject { ["MessageText"] = "", ["PostDate"] = Now(), [owner] = id, ["UserID"] = userId });
                var target = resource == "activities" ? "attachments" : "projects-attachments";
                var attachment = Add(target, new JObject
                {
                    [owner] = id, ["MessageID"] = message["MessageID"], ["FileName"] = file.Name, ["FileType"] = file.Type,
                    ["FileLength"] = file.Data.Length, ["UploadDate"] = Now(), ["UserID"] = userId
                });
                var attachmentId = attachment[Keys[target]].ToString();
                ((JObject)_seed["files"] ?? (JObject)(_seed["files"] = new JObject()))[$"{target}/{attachmentId}/download"] = Convert.ToBase64String(file.Data);
                var answer = (JObject)attachment.DeepClone();
                answer["Id"] = attachmentId;
                Send(context, 200, answer);
                return;
            }

            if (method == "POST" && (sub == "assignees" || sub == "members"))
            {
                Send(context, 200, Add(sub == "assignees" ? "activities-assignees" : "projects-members", Parse(body)));
                return;
            }

            if (!Keys.ContainsKey(resource) || sub != "")
            {
                Send(context, 404, null);
                return;
            }

            var item = id == null ? null : Find(resource, id.Value);
            if (method == "POST" && id == null)
            {
                Send(context, 200, Add(resource, WithFieldValues(Parse(body))));
            }
            else if (item == null)
            {
                Send(context, 404, null);
            }
            else if (method == "GET")
            {
                Send(context, 200, resource == "activities" ? WithPermissions(item, userId) : item);
            }
            else if (method == "PUT")
            {
                item.Merge(WithFieldValues(Parse(body)), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace, MergeNullValueHandling = MergeNullValueHandling.Merge });
                item[Keys[resource]] = id;
                Touch(item);
                Send(context, 200, item);
            }
            else if (method == "DELETE")
            {
                ((JArray)_seed[resource]).Remove(item);
                Send(context, 200, null);
            }
            else
            {
                Send(context, 405, null);
            }
        }

        /// <summary>The items a list request reads: a resource, or a view built from them for the user.</summary>
        private IEnumerable<JObject> List(string resource, int userId)
        {
            switch (resource)
            {
                case "myprojects":
                    return Items("projects").Where(p => IsMember(p["ProjectID"], userId));
                case "myactivities":
                    return Items("activities").Where(t => AssigneeUsers(t).Any(u => (int)u["UserID"] == userId)).Select(t => WithPermissions(t, userId));
                case "activities":
                    return Items("activities").Select(t => WithPermissions(t, userId));
                case "views/projectnameslist":
                    return Items("projects").Select(p => Prefixed(new JObject(), "Project_", p));
                case "views/activitylist":
                    return Items("activities").Select(t => ActivityRow(t, userId));
                default:
                    return Keys.ContainsKey(resource) ? Items(resource) : null;
            }
        }

        private JObject ActivityRow(JObject task, int userId)
        {
            var row = Prefixed(new JObject(), "Task_", task);
            Prefixed(row, "TaskStatus_", Find("taskstatuses", task["TaskStatusID"]));
            Prefixed(row, "TaskType_", Find("inner/TaskTypes", task["TaskTypeID"]));
            Prefixed(row, "TaskPriority_", Find("priority", task["PriorityID"]));
            Prefixed(row, "Category_", Find("categories", task["CategoryID"]));
            Prefixed(row, "Project_", Find("projects", task["ProjectID"]));
            var users = AssigneeUsers(task).ToList();
            row["TaskCreatorUser_UserID"] = task["CreatorID"];
            row["Assignees"] = string.Join("\n", users.Select(u => (string)u["Name"]));
            row["IsCurrentUserAssignee"] = users.Any(u => (int)u["UserID"] == userId) ? 1 : 0;
            row["TaskAggregatedValues_ActualHours"] = Items("timelogs").Where(l => Same(l["TaskID"], task["TaskID"])).Sum(l => (decimal?)l["Duration"] ?? 0);
            row["TaskAggregatedValues_ChildsEstimatedHours"] = Items("activities").Where(t => Same(t["ParentID"], task["TaskID"])).Sum(t => (decimal?)t["EstimatedHours"] ?? 0);
            return WithPermissions(row, userId, task["ProjectID"]);
        }

        /// <summary>The values for the caller that the service adds to an activity; every member may edit.</summary>
        private JObject WithPermissions(JObject task, int userId, JToken projectId = null)
        {
            var result = (JObject)task.DeepClone();
            var member = IsMember(projectId ?? task["ProjectID"], userId);
            result["IsProjectMember"] = member;
            foreach (var name in new[] { "CanEdit", "CanDelete", "CanCreateTimeEntries", "CanViewMembersAndAssignees" })
                result[name] = member;
            return result;
        }

        /// <summary>The custom field values a client sends (CustomFieldID, Field1) as the service lists them (Field, Value).</summary>
        private static JObject WithFieldValues(JObject item)
        {
            foreach (var value in (item["CustomFields"] as JArray ?? new JArray()).OfType<JObject>().Where(v => v["CustomFieldID"] != null))
            {
                value["Field"] = new JObject { ["FieldID"] = value["CustomFieldID"] };
                value["Value"] = value["Field1"];
            }
            return item;
        }

        private JObject Board(int taskId)
        {
            return new JObject
            {
                ["TaskId"] = taskId,
                ["Messages"] = new JArray(Items("messages").Where(m => (int?)m["TaskID"] == taskId && (string)m["MessageText"] != "").Select(m => new JObject
                {
                    ["MessageId"] = m["MessageID"], ["Date"] = m["PostDate"], ["Text"] = m["MessageText"],
                    ["UserId"] = m["UserID"], ["UserName"] = Find("users", m["UserID"])?["Name"]
                })),
                ["Events"] = new JArray(Items("inner/WorkflowEvents").Where(e => (int?)e["TaskID"] == taskId).Select(e => new JObject
                {
                    ["Date"] = e["EventDate"], ["Type"] = e["WorkflowEventType"], ["Text"] = e["WorkflowEventText"],
                    ["UserId"] = e["UserID"], ["UserName"] = Find("users", e["UserID"])?["Name"]
                }))
            };
        }

        private IEnumerable<JObject> AssigneeUsers(JObject task)
        {
            return from a in Items("activities-assignees")
                   where Same(a["TaskID"], task["TaskID"])
                   let member = Find("projects-members", a["ProjectMemberID"])
                   where member != null
                   select Find("users", member["UserID"]);
        }

        private bool IsMember(JToken projectId, int userId)
        {
            return Items("projects-members").Any(m => Same(m["ProjectID"], projectId) && (int)m["UserID"] == userId);
        }

        private static JObject Prefixed(JObject row, string prefix, JObject item)
        {
            foreach (var property in item?.Properties() ?? Enumerable.Empty<JProperty>())
                row[prefix + property.Name] = property.Value;
            return row;
        }

        // --- OData subset: $filter (eq ne gt ge lt le, and, or, parentheses, Nav/Path), $orderby, $skip, $top

        private IEnumerable<JObject> Select(IEnumerable<JObject> items, ILookup<string, string> query)
        {
            foreach (var filter in query["$filter"])
            {
                var test = new Filter(this, filter).Parse();
                items = items.Where(test);
            }
            IOrderedEnumerable<JObject> ordered = null;
            foreach (var order in query["$orderby"])
            {
                var parts = order.Split(' ');
                var descending = parts.Length > 1 && parts[1] == "desc";
                Func<JObject, JToken> key = o => Value(o, parts[0]);
                ordered = ordered == null
                    ? (descending ? items.OrderByDescending(key, Comparer) : items.OrderBy(key, Comparer))
                    : (descending ? ordered.ThenByDescending(key, Comparer) : ordered.ThenBy(key, Comparer));
            }
            items = ordered ?? items;
            foreach (var skip in query["$skip"])
                items = items.Skip(int.Parse(skip));
            foreach (var top in query["$top"])
                items = items.Take(int.Parse(top));
            return items.ToList();
        }

        /// <summary>A property, or a path like Project/ProjectStatus/TreatAsCompleted through the items' ids.</summary>
        private JToken Value(JObject item, string path)
        {
            var names = path.Split('/');
            for (var i = 0; i < names.Length - 1 && item != null; i++)
            {
                var key = names[i] + "ID";
                item = Find(Keys.First(k => k.Value == key).Key, item[key]);
            }
            return item?[names.Last()];
        }

        private static readonly Comparer<JToken> Comparer = Comparer<JToken>.Create((a, b) =>
        {
            if (a == null || a.Type == JTokenType.Null)
                return b == null || b.Type == JTokenType.Null ? 0 : -1;
            if (b == null || b.Type == JTokenType.Null)
                return 1;
            if (decimal.TryParse(a.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out var x) &&
                decimal.TryParse(b.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out var y))
                return x.CompareTo(y);
            if (a.Type == JTokenType.Boolean || b.Type == JTokenType.Boolean)
                return a.ToString().ToLowerInvariant().CompareTo(b.ToString().ToLowerInvariant());
            if (DateTime.TryParse(a.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var c) &&
                DateTime.TryParse(b.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d))
                return c.CompareTo(d);
            return string.CompareOrdinal(a.ToString(), b.ToString());
        });

        private class Filter
        {
            private readonly Program _server;
            private readonly List<string> _tokens;
            private int _at;

            public Filter(Program server, string text)
            {
                _server = server;
                _tokens = Regex.Matches(text, @"\(|\)|DateTime'[^']*'|'(?:[^']|'')*'|[^\s()]+").Cast<Match>().Select(m => m.Value).ToList();
            }

            private string Next => _at < _tokens.Count ? _tokens[_at] : null;

            public Func<JObject, bool> Parse()
            {
                var left = And();
                while (Next == "or")
                {
                    _at++;
                    var first = left;
                    var second = And();
                    left = o => first(o) || second(o);
                }
                return left;
            }

            private Func<JObject, bool> And()
            {
                var left = Term();
                while (Next == "and")
                {
                    _at++;
                    var first = left;
                    var second = Term();
                    left = o => first(o) && second(o);
                }
                return left;
            }

            private Func<JObject, bool> Term()
            {
                if (Next == "(")
                {
                    _at++;
                    var inner = Parse();
                    _at++;
                    return inner;
                }
                var path = _tokens[_at++];
                var op = _tokens[_at++];
                var literal = _tokens[_at++];
                JToken expected = literal == "null" ? JValue.CreateNull()
                    : literal.StartsWith("DateTime'") ? new JValue(literal.Substring(9).TrimEnd('\''))
                    : literal.StartsWith("'") ? new JValue(literal.Substring(1, literal.Length - 2).Replace("''", "'"))
                    : (JToken)new JValue(literal);
                return o =>
                {
                    var actual = _server.Value(o, path);
                    var nulls = actual == null || actual.Type == JTokenType.Null || expected.Type == JTokenType.Null;
                    var order = Comparer.Compare(actual, expected);
                    switch (op)
                    {
                        case "eq": return order == 0;
                        case "ne": return order != 0;
                        case "gt": return !nulls && order > 0;
                        case "ge": return !nulls && order >= 0;
                        case "lt": return !nulls && order < 0;
                        case "le": return !nulls && order <= 0;
                        default: throw new NotSupportedException(op);
                    }
                };
            }
        }

        // --- store

        private IEnumerable<JObject> Items(string resource)
        {
            return (_seed[resource] as JArray ?? new JArray()).OfType<JObject>();
        }

        private JObject Find(string resource, JToken id)
        {
            return id == null || id.Type == JTokenType.Null ? null : Items(resource).FirstOrDefault(i => Same(i[Keys[resource]], id));
        }

        private JObject Add(string resource, JObject item)
        {
            var key = Keys[resource];
            var list = _seed[resource] as JArray ?? (JArray)(_seed[resource] = new JArray());
            item[key] = list.OfType<JObject>().Select(i => (int)i[key]).DefaultIfEmpty(0).Max() + 1;
            if (item["CreationDate"] != null && item["CreationDate"].Type == JTokenType.Null)
                item["CreationDate"] = Now();
            Touch(item);
            list.Add(item);
            return item;
        }

        private static void Touch(JObject item)
        {
            if (item.Property("LastModificationDate") != null)
                item["LastModificationDate"] = Now();
        }

        private static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static bool Same(JToken a, JToken b)
        {
            return a != null && b != null && a.Type != JTokenType.Null && a.ToString() == b.ToString();
        }

        private JObject FindUser(string login, string password)
        {
            return Items("users").FirstOrDefault(u => login != null && (string)u["Login"] == login && (string)u["Password"] == password);
        }

        private JObject SignedIn(HttpListenerRequest request)
        {
            var cookie = request.Cookies[".ASPHAUTH"]?.Value;
            if (cookie != null && _sessions.TryGetValue(cookie, out var user))
                return user;
            var header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic "))
                return null;
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2);
            return FindUser(pair[0], pair.Length > 1 ? pair[1] : "");
        }

        // --- HTTP

        private static ILookup<string, string> Query(string text)
        {
            return text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2))
                .ToLookup(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "");
        }

        private static JObject Parse(byte[] body)
        {
            return JsonConvert.DeserializeObject<JObject>(Encoding.UTF8.GetString(body), Json) ?? new JObject();
        }

        /// <summary>The file part of a multipart/form-data body.</summary>
        private static (string Name, string Type, byte[] Data) ReadFile(string contentType, byte[] body)
        {
            var latin = Encoding.GetEncoding("iso-8859-1");
            var boundary = "--" + Regex.Match(contentType, "boundary=\"?([^\";]+)").Groups[1].Value;
            foreach (var part in latin.GetString(body).Split(new[] { boundary }, StringSplitOptions.None))
            {
                var name = Regex.Match(part, "filename=\"?([^\";\r\n]+)");
                var start = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (!name.Success || start < 0)
                    continue;
                var type = Regex.Match(part.Substring(0, start), "Content-Type: *([^\r\n]+)", RegexOptions.IgnoreCase).Groups[1].Value;
                return (name.Groups[1].Value, type, latin.GetBytes(part.Substring(start + 4, part.Length - start - 6)));
            }
            throw new InvalidDataException("No file in the request.");
        }

        private void SendFile(HttpListenerContext context, string key)
        {
            var data = (string)_seed["files"]?[key];
            if (data == null)
            {
                Send(context, 404, null);
                return;
            }
            var bytes = Convert.FromBase64String(data);
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/octet-stream";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static void Send(HttpListenerContext context, int status, object content, string contentType = "application/json")
        {
            if (content is JToken token)
            {
                // Passwords stay on the server.
                token = token.DeepClone();
                foreach (var item in token is JArray array ? array.OfType<JObject>() : new[] { token as JObject })
                    item?.Remove("Password");
                content = token.ToString(Formatting.None);
            }
            var bytes = Encoding.UTF8.GetBytes((string)content ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
