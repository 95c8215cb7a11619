/*
 * Wraps a REST API rooted at the configured server's rest/v1/ path. It builds OData-style query
 * strings, resource URLs and request bodies, and sends them through RestSharp.Portable with a JSON
 * deserializer set up for UTC dates. QueryArgs<T> collects filters, paging and ordering fluently
 * and hands the resulting parameter list to a callback that Query<T> supplies, which calls
 * Execute<T>. Get, Put, Post, Delete and Query all go through Execute<T>, which builds a fresh
 * client per call but shares one cookie container across calls on the same instance. When Windows
 * credentials are off and no auth cookie is held, it logs in by a form post first, falling back to
 * the login page's form if that throws. The type argument decides how the response is read:
 * ignored, as raw bytes, as a stream entity or as deserialized JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Evtalix.EasyProjects.Client.Model;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Services.Exceptions;
using Evtalix.Services.EasyProjects.Client.Model.MessageBoard;
using NLog;
using RestSharp.Portable;
using RestSharp.Portable.HttpClient;

namespace Evtalix.EasyProjects.Client
{
    /// <summary>
    /// One instance holds the cookie session, so calls made through the same instance reuse the
    /// login obtained by the first call that needed it.
    /// </summary>
    public class EpRestApi
    {
        /// <summary>
        /// Marker type argument for Execute&lt;T&gt;: the request is sent but its body is not read,
        /// and Execute returns null, the default of a class.
        /// </summary>
        protected internal class EmptyResponse { }
        
        /// <summary>
        /// Mutable fluent builder: each method changes this instance and returns it, so chained
        /// calls accumulate; use Clone to branch a query without touching the original. Nothing is
        /// sent until Execute or ExecutePaged is called.
        /// </summary>
        public class QueryArgs<T>
        {
            /// <summary>
            /// Callback that sends the assembled $filter/$top/$skip/$orderby parameters and returns
            /// the items; Query&lt;T&gt; supplies one bound to a resource name.
            /// </summary>
            private readonly Func<IList<Parameter>, Task<List<T>>> _execute;

            private int? _skip;
            private int? _take;
            private string _orderby;
            private string _orderbyDesc;
            /// <summary>
            /// Each entry is one complete clause; ExecuteInternal joins them with ' and '.
            /// </summary>
            private List<string> _filters = new List<string>();

            internal QueryArgs(Func<IList<Parameter>, Task<List<T>>> execute)
            {
                _execute = execute;
            }

            /// <summary>
            /// The filter list is copied, so filters added to the clone do not show up here;
            /// ExecutePaged relies on this to give each page its own Skip while this instance keeps
            /// _skip null.
            /// </summary>
            public QueryArgs<T> Clone()
            {
                return new QueryArgs<T>(_execute)
                {
                    _skip = _skip,
                    _take = _take,
                    _orderby = _orderby,
                    _orderbyDesc = _orderbyDesc,
                    _filters = new List<string>(_filters)
                };
            }
            
            /// <summary>
            /// Setting Skip or Take makes Execute send a single request instead of paging, and
            /// makes ExecutePaged throw.
            /// </summary>
            public QueryArgs<T> Skip(int val)
            {
                _skip = val;
                return this;
            }

            public QueryArgs<T> Take(int val)
            {
                _take = val;
                return this;
            }

            /// <summary>
            /// Stores only the member name, and a second call replaces the first. If
            /// OrderByDescending is also set, both are sent as separate $orderby parameters.
            /// </summary>
            public QueryArgs<T> OrderBy<TProperty>(System.Linq.Expressions.Expression<Func<T, TProperty>> property)
            {
                _orderby = GetMemberInfo(property).Name;
                return this;
            }

            public QueryArgs<T> OrderByDescending<TProperty>(System.Linq.Expressions.Expression<Func<T, TProperty>> property)
            {
                _orderbyDesc = GetMemberInfo(property).Name;
                return this;
            }

            public QueryArgs<T> FilterBy<TProperty>(System.Linq.Expressions.Expression<Func<T, TProperty>> field, object value, FilterOperator op)
            {
                return FilterBy(GetMemberInfo(field).Name, value, op);
            }

            public QueryArgs<T> FilterByOr<TProperty, TProperty2>(System.Linq.Expressions.Expression<Func<T, TProperty>> field, object value, FilterOperator op, System.Linq.Expressions.Expression<Func<T, TProperty2>> field2, object value2, FilterOperator op2)
            {
                return FilterByOr(GetMemberInfo(field).Name, value, op, GetMemberInfo(field2).Name, value2, op2);
            }

            /// <summary>
            /// The second operand is inserted verbatim as the right-hand side of the or, with no
            /// quoting or encoding.
            /// </summary>
            public QueryArgs<T> FilterByOrRaw<TProperty>(System.Linq.Expressions.Expression<Func<T, TProperty>> field, object value, FilterOperator op, string raw2)
            {
                return FilterByOrRaw(GetMemberInfo(field).Name, value, op, raw2);
            }

            /// <summary>
            /// Builds one OR group over all values for the same field. Example: ProjectID with
            /// values 1 and 2 and Equal gives '((ProjectID eq 1) or (ProjectID eq 2))'. An empty
            /// sequence adds no filter at all, so the query is not narrowed.
            /// </summary>
            public QueryArgs<T> FilterByOr<TProperty>(System.Linq.Expressions.Expression<Func<T, TProperty>> field, IEnumerable<object> values, FilterOperator op)
            {
                var result = new StringBuilder();
                var fieldName = GetMemberInfo(field).Name;
                
                result.Append("(");

                // Counts the values, both to put ' or ' between clauses and to detect an empty
                // sequence afterwards.
                int i = 0;
                foreach (var value in values)
                {
                    var query = GetFilterString(fieldName, value, op);

                    if (i != 0)
                        result.Append(" or ");

                    result.Append("(");
                    result.Append(query);
                    result.Append(")");
                    
                    i++;
                }
                
                result.Append(")");

                if (i != 0)
                    _filters.Add(result.ToString());

                return this;
            }

            public QueryArgs<T> FilterBy(string field, object value, FilterOperator op)
            {
                var fq = GetFilterString(field, value, op);
                _filters.Add(fq);
                return this;
            }

            public QueryArgs<T> FilterByOr(string field, object value, FilterOperator op, string field2, object value2, FilterOperator op2)
            {
                var fq1 = GetFilterString(field, value, op);
                var fq2 = GetFilterString(field2, value2, op2);
                // The outer parentheses keep the pair grouped when it is later joined to other
                // filters with ' and '.
                _filters.Add($"(({fq1}) or ({fq2}))");
                return this;
            }

            public QueryArgs<T> FilterByOrRaw(string field, object value, FilterOperator op, string raw2)
            {
                var fq1 = GetFilterString(field, value, op);
                var fq2 = raw2;
                _filters.Add($"(({fq1}) or ({fq2}))");
                return this;
            }

            /// <summary>
            /// Formats one clause as 'field op value'. A null value becomes 'field eq null'.
            /// Strings are single-quoted with quotes doubled, unless the field name ends in 'ID':
            /// then the text goes in unquoted, so ProjectID and "42" give 'ProjectID eq 42'. Bools
            /// are lowercased, and other values use ToString().
            /// </summary>
            private string GetFilterString(string field, object value, FilterOperator op)
            {
                var odataOp = GetODataOp(op);

                string fq;

                if (value == null)
                    fq = $"{field} {odataOp} null";
                else if (value is string && !field.EndsWith("ID"))
                    fq = $"{field} {odataOp} '{EncodeODataFilterValue((string)value)}'";
                else if (value is bool)
                    fq = $"{field} {odataOp} {value.ToString().ToLower()}";
                else if (value is DateTime)
                {
                    var dtv = (DateTime) value;
                    // Values at exactly midnight or exactly 23:59:59 are kept as given, as
                    // whole-day bounds; any other time is converted to UTC, and ToUniversalTime
                    // treats an Unspecified kind as local. The 's' format gives
                    // yyyy-MM-ddTHH:mm:ss with no fraction or zone.
                    if (dtv != dtv.Date && dtv != dtv.Date.AddDays(1).AddSeconds(-1))
                        dtv = dtv.ToUniversalTime();

                    fq = $"{field} {odataOp} DateTime'{dtv.ToString("s")}'";
                }
                else
                    fq = $"{field} {odataOp} {value}";

                return fq;
            }
            
            /// <summary>
            /// Doubles single quotes, as OData string literals require: it's becomes it''s inside
            /// the quotes.
            /// </summary>
            private string EncodeODataFilterValue(string value)
            {
                return value.Replace("'", "''");
            }

            public QueryArgs<T> FilterByEqual<TProperty>(System.Linq.Expressions.Expression<Func<T, TProperty>> field, object value)
            {
                return FilterByEqual(GetMemberInfo(field).Name, value);
            }
            /// <summary>
            /// Unlike FilterByEqual, a null value adds no clause instead of 'field eq null'.
            /// </summary>
            public QueryArgs<T> FilterByEqualIfNotNull<TProperty>(System.Linq.Expressions.Expression<Func<T, TProperty>> field, object value)
            {
                if (value == null)
                    return this;

                return FilterByEqual(GetMemberInfo(field).Name, value);
            }

            public QueryArgs<T> FilterByEqual(string field, object value)
            {
                return FilterBy(field, value, FilterOperator.Equal);
            }

            /// <summary>
            /// Added verbatim and joined to other clauses with ' and ', which binds tighter than
            /// 'or' in OData; wrap a raw filter containing 'or' in parentheses to keep it together.
            /// </summary>
            public QueryArgs<T> FilterRaw(string filter)
            {
                _filters.Add(filter);
                return this;
            }

            /// <summary>
            /// Only state that has been set becomes a parameter, so with no filters there is no
            /// $filter at all.
            /// </summary>
            protected Task<List<T>> ExecuteInternal()
            {
                var pars = new List<Parameter>();

                if (_filters.Count >= 1)
                    pars.Add(new Parameter { Name = "$filter", Value = string.Join(" and ", _filters) });

                if (_take != null)
                    pars.Add(new Parameter { Name = "$top", Value = _take.Value });

                if (_skip != null)
                    pars.Add(new Parameter { Name = "$skip", Value = _skip.Value });

                if (_orderby != null)
                    pars.Add(new Parameter { Name = "$orderby", Value = _orderby });

                if (_orderbyDesc != null)
                    pars.Add(new Parameter { Name = "$orderby", Value = _orderbyDesc + " desc" });

                return _execute(pars);
            }

            /// <summary>
            /// With Take or Skip set, sends exactly one request; otherwise pages through all
            /// results one page at a time, with no preload.
            /// </summary>
            public Task<List<T>> Execute()
            {
                if (_take.HasValue || _skip.HasValue)
                {
                    return ExecuteInternal();
                }

                return ExecutePaged(false);
            }

            /// <summary>
            /// Loads all results in pages of 200 by cloning this query with $top=200 and a rising
            /// $skip. After the first page, with preload on, each iteration requests two pages
            /// concurrently. The loop stops when an iteration returns fewer items than it asked
            /// for. With 650 items: 200 from skip 0, then 200+200 from skip 200 and 400, then 50+0
            /// from skip 600 and 800; 50 is under 400, so it stops with 650.
            /// </summary>
            public async Task<List<T>> ExecutePaged(bool preload = true)
            {
                // These throws come before the try block, so _take and _skip are left as they are.
                if (_take != null)
                    throw new NotImplementedException("ExecutePaged() not supports Take() operator.");
                
                if (_skip != null)
                    throw new NotImplementedException("ExecutePaged() not supported with Skip() operator.");

                try
                {
                    // Types marked INotQueryablePaging get one request without $top or $skip.
                    if (typeof (T).IsInterfaceImplemented(typeof (INotQueryablePaging)))
                    {
                        return await ExecuteInternal();
                    }

                    // Set on this instance so that every Clone carries $top=200; the finally block
                    // clears it again.
                    _take = 200;
                    var result = new List<T>();

                    bool firstPage = true;
                    for (int i = 0; i < int.MaxValue; i += 200)
                    {
                        var preCount = result.Count;

                        // Each page uses a clone, so this instance's _skip stays null throughout.
                        var page1 = Clone().Skip(i).ExecuteInternal();
                        if (!firstPage && preload)
                        {
                            // Advances i by an extra 200 inside the expression; together with the
                            // loop increment, each preloading iteration covers two pages.
                            var page2 = Clone().Skip(i += 200).ExecuteInternal();

                            await Task.WhenAll(page1, page2);
                            
                            if (page1 != null)
                                result.AddRange(await page1);

                            if (page2 != null)
                            {
                                result.AddRange(await page2);
                            }
                            else
                            {
                                _logger.Warn("ExecutePaged(): page2 == null");
                            }
                        }
                        else
                        {
                            if (page1 != null)
                                result.AddRange(await page1);
                        }

                        if (page1 == null)
                        {
                            _logger.Warn("ExecutePaged(): page1 == null");
                        }

                        // items loaded < 200 (default limit) - exit loop
                        if (result.Count - preCount < (!firstPage && preload ? 2 : 1) * 200)
                            break;

                        // Only after the first iteration can two pages be fetched at once; the
                        // break check compares against 400 in that case and 200 otherwise.
                        firstPage = false;
                    }

                    return result;
                }
                finally
                {
                    // Clearing _take lets the same QueryArgs run again; otherwise the next Execute
                    // would see Take set and send a single request of 200.
                    _take = null;
                    _skip = null;
                }
            }
            
            /// <summary>
            /// Maps to OData comparison operators; any value not listed throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            private static string GetODataOp(FilterOperator op)
            {
                switch (op)
                {
                    case FilterOperator.Equal: return "eq";
                    case FilterOperator.NotEqual: return "ne";
                    case FilterOperator.Greater: return "gt";
                    case FilterOperator.GreaterOrEqual: return "ge";
                    case FilterOperator.Less: return "lt";
                    case FilterOperator.LessOrEqual: return "le";
                    default: throw new ArgumentOutOfRangeException(nameof(op));
                }
            }

            /// <summary>
            /// Extracts the member from a lambda such as x =&gt; x.Name. A body wrapped in a
            /// conversion node, such as a value-type member converted to object, is unwrapped
            /// first. Any other body shape, for example a method call, fails with
            /// InvalidCastException.
            /// </summary>
            private static MemberInfo GetMemberInfo(System.Linq.Expressions.Expression expression)
            {
                var lambda = (System.Linq.Expressions.LambdaExpression) expression;

                System.Linq.Expressions.MemberExpression memberExpression;

                if (lambda.Body is System.Linq.Expressions.UnaryExpression)
                {
                    memberExpression = (System.Linq.Expressions.MemberExpression) ((System.Linq.Expressions.UnaryExpression) lambda.Body).Operand;
                }
                else
                {
                    memberExpression = (System.Linq.Expressions.MemberExpression) lambda.Body;
                }

                return memberExpression.Member;
            }
        }

        /// <summary>
        /// Static, so it is shared by all instances and also used by QueryArgs for its paging
        /// warnings.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly ClientSettings _settings;
        private readonly ICredentials _defaultCredentials;
        /// <summary>
        /// Created on the first Execute and then reused by every client this instance builds, so
        /// the login and verification cookies persist across calls.
        /// </summary>
        private CookieContainer CookieContainer;
        
        /// <summary>
        /// Handed to every RestClient created in Execute, carrying the telemetry provider given to
        /// the constructor.
        /// </summary>
        private EpCustomHttpClientFactory _httpClientFactory;

        public Uri RestBaseUrl { get; private set; }
        private IAuthenticator Authenticator { get; set; }

        /// <summary>
        /// Trailing '/' or '\' are trimmed from the root before '/rest/v1/' is added, so a root
        /// ending in '/' still gives a single slash. The trailing slash on the base URL makes
        /// relative resources resolve under it and lets '../../' paths reach the root. Basic
        /// authentication is set only when Windows credentials are off; otherwise Authenticator
        /// stays null.
        /// </summary>
        public EpRestApi(ClientSettings settings, ICredentials credentials, ITelemetryProvider telemetryProvider)
        {
            _settings = settings;
            _defaultCredentials = credentials;
            
            RestBaseUrl = new Uri(settings.EasyProjectsRoot.ToString().TrimEnd(new[] { '/', '\\' }) + "/rest/v1/");
            
            if (!_settings.UseWindowsCredential)
                Authenticator = new RestSharp.Portable.Authenticators.HttpBasicAuthenticator();
                
            _httpClientFactory = new EpCustomHttpClientFactory();
            _httpClientFactory.TelemetryProvider = telemetryProvider;            
        }

        /// <summary>
        /// Fetches every item; with no Take or Skip this pages sequentially through
        /// ExecutePaged(false).
        /// </summary>
        public Task<List<T>> All<T>()
        {
            return Query<T>().Execute();
        }

        /// <summary>
        /// Same as All, but after the first page it requests pages two at a time.
        /// </summary>
        public Task<List<T>> AllPaged<T>()
        {
            return Query<T>().ExecutePaged();
        }

        /// <summary>
        /// resourceType lets the resource name come from a type other than the item type T that is
        /// deserialized. The callback copies its parameters into a new request on each call, so
        /// paging can call it repeatedly.
        /// </summary>
        public QueryArgs<T> Query<T>(Type resourceType = null)
        {
            var resourceName = EpResourceNameConvention.GetResourceName(resourceType ?? typeof (T));

            return new QueryArgs<T>(pars =>
            {
                var request = new RestRequest(resourceName);
                pars.ForEach(x => request.Parameters.Add(x));
                return Execute<List<T>>(request);
            });
        }

        public Task<T> Get<T>() where T : new()
        {
            var request = new RestRequest(EpResourceNameConvention.GetResourceName<T>());

            return Execute<T>(request);
        }
        
        /// <summary>
        /// The resource name is first used as a format string with id as {0}. Types without
        /// ICustomGetId then get '/id' appended. ICustomGetId types instead take the convention's
        /// per-id name, which replaces the formatted one.
        /// </summary>
        public Task<T> Get<T>(string id) where T : new()
        {
            var resourceName = string.Format(EpResourceNameConvention.GetResourceName<T>(), id);

            if (!typeof(T).IsInterfaceImplemented(typeof(ICustomGetId)))
                resourceName += $"/{id}";
            else
                resourceName = EpResourceNameConvention.GetResourceNameForId<T>(id.ToString());

            var request = new RestRequest(resourceName);

            return Execute<T>(request);
        }
        
        public Task<T> Get<T>(int id) where T : new()
        {
            return Get<T>(id.ToString());
        }

        /// <summary>
        /// Built like Get, but ICustomGetId types keep the formatted name with no '/id' added. The
        /// object goes in the body, and the response is not read.
        /// </summary>
        public Task Put<T>(string id, T obj)
        {
            var uri = string.Format(EpResourceNameConvention.GetResourceNameForPost<T>(obj), id);

            if (!typeof(T).IsInterfaceImplemented(typeof(ICustomGetId)))
                uri += $"/{id}";

            var request = new RestRequest(uri, Method.PUT);
            request.AddBody(obj);

            return Execute<EmptyResponse>(request);
        }
        
        public Task Put<T>(int id, T obj)
        {
            return Put(id.ToString(), obj);
        }

        /// <summary>
        /// Subclasses of StreamEntity, but not StreamEntity itself, are uploaded as a file, with
        /// FileName used as both the parameter name and the file name. Everything else is
        /// serialized as the body. Either way the response is deserialized as T.
        /// </summary>
        public async Task<T> Post<T>(T obj) where T : new()
        {
            var request = new RestRequest(EpResourceNameConvention.GetResourceNameForPost(obj), Method.POST);

            if (typeof(T).GetTypeInfo().IsSubclassOf(typeof(StreamEntity)))
            {
                var streamEntity = (StreamEntity) (object) obj;
                request.AddFile(streamEntity.FileName, streamEntity.Stream, streamEntity.FileName, streamEntity.ContentType);

                return await Execute<T>(request);
            }
            else
            {            
                request.AddBody(obj);

                return await Execute<T>(request);
            }
        }
        
        /// <summary>
        /// Unlike Get and Put, '/id' is always appended here, whatever interfaces T implements.
        /// </summary>
        public Task Delete<T>(string id)
        {
            var request = new RestRequest(string.Format(EpResourceNameConvention.GetResourceName<T>(), id) + "/" + id, Method.DELETE);

            return Execute<EmptyResponse>(request);
        }
        
        public Task Delete<T>(int id)
        {
            return Delete<T>(id.ToString());
        }

	    /// <summary>
	    /// Set once a fallback login fails or leaves no .ASPHAUTH cookie. From then on this
	    /// instance makes no more login attempts and sends requests with whatever credentials and
	    /// cookies it holds.
	    /// </summary>
	    private bool coockieError;

		/// <summary>
		/// Sends one request and reads the response according to T. Each call creates a new
		/// RestClient with the shared factory, JSON content handlers, credentials and shared cookie
		/// container, and logs in first if needed. The listed exception types pass through
		/// unchanged; any other is wrapped in a generic Exception with the original as inner
		/// exception.
		/// </summary>
		protected internal async Task<T> Execute<T>(RestRequest request) where T : new()
        {
            try
            {
                // These ServicePointManager settings are process-wide, so they apply to every user
                // of it in the process, and they are reapplied on every call.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                    | SecurityProtocolType.Tls11
                    | SecurityProtocolType.Tls12;

                ServicePointManager.Expect100Continue = false;

                var client = new RestClient();
                client.HttpClientFactory = _httpClientFactory;
                var deserializer = new EpJsonSerializer();
                // Replaces the default handlers, so all four JSON content types go through
                // EpJsonSerializer and its UTC date handling.
                client.ContentHandlers.Clear();
                client.ContentHandlers.Add("application/json", deserializer);
                client.ContentHandlers.Add("text/json", deserializer);
                client.ContentHandlers.Add("text/x-json", deserializer);
                client.ContentHandlers.Add("text/javascript", deserializer);
                client.BaseUrl = RestBaseUrl;
                client.Authenticator = Authenticator;

                // Windows mode uses the credentials given to the constructor; otherwise basic auth
                // uses the configured user name and password.
                if (_settings.UseWindowsCredential)
                {
                    client.Credentials = _defaultCredentials;
                }
                else
                {
                    client.Authenticator = Authenticator;
                    client.Credentials = new NetworkCredential(_settings.UserName, _settings.Password);
                }

                client.CookieContainer = CookieContainer ?? (CookieContainer = new CookieContainer());

                // Authenticate if cookie not found
                var authCookie = CookieContainer.GetCookies(RestBaseUrl)?[".ASPHAUTH"];
                // True when the .ASPHAUTH cookie is absent, because the null-conditional chain
                // yields null and null != true. It is also true when IsNullOrEmpty reports the
                // value empty; a cookie with a value skips login. Login is skipped in Windows mode
                // or once coockieError is set.
                if (!_settings.UseWindowsCredential && !authCookie?.Value.IsNullOrEmpty() != true && !coockieError)
                {
                    // Get main cookie
                    Exception excpetion = null;
                    try
                    {
                        // Relative to RestBaseUrl, '../../' climbs out of 'rest/v1/', so this
                        // posts to Login/Login at the configured root; any cookie it sets lands in
                        // the shared container.
                        var loginRequest = new RestRequest("../../Login/Login", Method.POST);
                        loginRequest.AddParameter("login", _settings.UserName);
                        loginRequest.AddParameter("password", _settings.Password);

                        // The response is not checked: only an exception triggers the fallback. A
                        // login that completes without setting the cookie is tried again on the
                        // next call.
                        await client.Execute(loginRequest);
                    }
                    catch (Exception ee)
                    {
                        _logger.Warn("Error while trying to get authenticate cookie from /Login/Login.");
                        excpetion = ee;
                    }

                    // get Additional Cookie
                    if (excpetion != null)
                    {
                        // The login-page fallback runs only when the first login threw.
                        try
                        {
                            RestRequest request1 = new RestRequest("../../LoginPage.aspx", Method.GET);
                            var loginpageresult = await client.Execute(request1);
                            string text = Encoding.UTF8.GetString(loginpageresult.RawBytes, 0, loginpageresult.RawBytes.Length);
                            // The page is decoded as UTF-8 to find hidden form fields. If
                            // __VIEWSTATE_KEY has a word-character value, the post sends that key
                            // with an empty __VIEWSTATE. Otherwise the page's full __VIEWSTATE
                            // value is posted with empty event fields.
                            Match matches = new Regex("__VIEWSTATE_KEY\" value=\"(\\w*)\"").Match(text);

                            string newVIEWSTATE_KEY = matches.Groups[1].Value;
                            var loginpagerequest = new RestRequest("../../LoginPage.aspx", Method.POST);
                            if (!string.IsNullOrEmpty(newVIEWSTATE_KEY))
                            {
                                AddParameter(loginpagerequest, "__VIEWSTATE_KEY", newVIEWSTATE_KEY);
                                AddParameter(loginpagerequest, "__VIEWSTATE_NUMBER", "0");
                                AddParameter(loginpagerequest, "__VIEWSTATE", "");
                            }
                            else
                            {
                                matches = new Regex("__VIEWSTATE\" value=\"([^\"]*)\"").Match(text);
                                string viewState = matches.Groups[1].Value;

                                AddParameter(loginpagerequest, "__EVENTTARGET", "");
                                AddParameter(loginpagerequest, "__EVENTARGUMENT", "");
                                AddParameter(loginpagerequest, "__VIEWSTATE", viewState);

                                // Without a view state the form is not posted; this exception is
                                // caught below and sets coockieError.
                                if (viewState.IsNullOrEmpty())
                                    throw new Exception(string.Format("ViewState data for login not found."));
                            }

                            // The user name, password and button fields are sent in both branches,
                            // with RememberMe set to 'on'.
                            AddParameter(loginpagerequest, "LoginControl$UserName", _settings.UserName);
                            AddParameter(loginpagerequest, "LoginControl$Password", _settings.Password);
                            AddParameter(loginpagerequest, "LoginControl$RememberMe", "on");
                            AddParameter(loginpagerequest, "LoginControl$LoginButton.x", "56");
                            AddParameter(loginpagerequest, "LoginControl$LoginButton.y", "18");

                            loginpagerequest.AddHeader("content-type", "application/x-www-form-urlencoded;charset=utf-8");

                            await client.Execute(loginpagerequest);

                            // Success is judged only by whether the cookie is present after the
                            // post.
                            if (CookieContainer.GetCookies(client.BaseUrl)[".ASPHAUTH"] == null)
                            {
                                coockieError = true;
                                _logger.Warn(string.Format(".ASPHAUTH cookie not found."));
                            }
                        }
                        catch (Exception ee)
                        {
                            _logger.Warn(ee, "Error while trying to get authenticate cookie from /LoginPage.aspx.");
                            coockieError = true;
                        }
                    }
                }

                request.Parameters.Where(x => x.Name == null).ForEach(x => x.Name = String.Empty);

                // EmptyResponse: the body is ignored and callers get null.
                if (typeof(T) == typeof(EmptyResponse))
                {
                    await client.Execute(request);
                    return default(T);
                }
                else if (typeof(T) == typeof(MemoryStream))
                {
                    // MemoryStream: the raw bytes are wrapped without parsing.
                    var data = await client.Execute(request);
                    return (T)(object)new MemoryStream(data.RawBytes);
                }
                else
                {
                    try
                    {
                        // For token-requiring types, non-GET requests need the two form-token
                        // cookies. If either is missing or empty, a GET to the activities page at
                        // the root is made to obtain them. The value of __RV_FormToken is then
                        // sent in the __RequestVerificationToken header.
                        if (typeof(T).IsInterfaceImplemented(typeof(IRequestVerificationTokenRequired)) && request.Method != Method.GET)
                        {
                            var token1 = CookieContainer.GetCookies(RestBaseUrl)?["__RV_FormToken"];
                            var token2 = CookieContainer.GetCookies(RestBaseUrl)?["__RequestVerificationToken"];

                            if (token1 == null || token1.Value.IsNullOrEmpty() || token2 == null || token2.Value.IsNullOrEmpty())
                            {
                                _logger.Debug("Form validation cookies is required. Requesting...");

                                await client.Execute(new RestRequest("../../activities", Method.GET));

                                token1 = CookieContainer.GetCookies(RestBaseUrl)?["__RV_FormToken"];
                                token2 = CookieContainer.GetCookies(RestBaseUrl)?["__RequestVerificationToken"];

                                _logger.Debug($"Done. __RV_FormToken found: {token1?.Value.IsNotNullOrEmpty()}; __RequestVerificationToken found: {token2?.Value.IsNotNullOrEmpty()}");
                            }

                            request.AddHeader("__RequestVerificationToken", token1?.Value);
                        }
                    }
                    catch (Exception ee)
                    {
                        // Any failure here is logged and swallowed, so the request still goes out,
                        // possibly without the header.
                        _logger.Warn(ee, "An errors requesting from validatin cookies");
                    }

                    // Stream entities fetched with a verb other than POST are read raw. An HTML
                    // content type means a page came back instead of the file, and it is reported
                    // as InternalServerErrorException, which the catch list passes through
                    // unchanged.
                    if (typeof (T).IsInheritedFrom(typeof(StreamEntity)) && request.Method != Method.POST)
                    {
                        var response = await client.Execute(request);
                        if (response.ContentType == "text/html")
                            throw new InternalServerErrorException("Expected stream, but found html.");

                        // Needs T's parameterless constructor; only ContentType and Stream are
                        // filled from the response, and FileName is left unset.
                        var entity = new T() as StreamEntity;
                        entity.ContentType = response.ContentType;
                        entity.Stream = new MemoryStream(response.RawBytes);
                        
                        return (T) (object)entity;
                    }
                    else
                    {
                        // Get and parse result
                        var response = await client.Execute<T>(request);
                        // Deserialized by EpJsonSerializer through the content handlers registered
                        // above.
                        return response.Data;
                    }
                }
            }
            catch (EntityNotFoundException)
            {
                throw;
            }
            catch (UnauthorizedException)
            {
                throw;
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (ServiceNotFoundException)
            {
                throw;
            }
            catch (ServiceQuotaExceededException)
            {
                throw;
            }
            catch (InternalServerErrorException)
            {
                throw;
            }
            catch (Exception ee)
            {
                // Wraps everything not listed above, so callers see those specific types only when
                // they are thrown directly.
                throw new Exception("Error retrieving response.  Check inner details for more info.", ee);
            }
        }

        /// <summary>
        /// Adds a GetOrPost field (query string for GET, form body for POST) with ValidateOnAdd
        /// turned off; every login-page field goes through here.
        /// </summary>
        private static void AddParameter(RestRequest request, string name, string value)
        {
            request.AddParameter(new Parameter()
            {
                Type = ParameterType.GetOrPost,
                Name = name,
                Value = value,
                ValidateOnAdd = false
            });
        }

        /// <summary>
        /// Removes only the first parameter with each given name; any later duplicates remain.
        /// </summary>
        private static void RemoveParameters(RestRequest request, params string[] names)
        {
            foreach (string name in names)
            {
                Parameter p = request.Parameters.FirstOrDefault(x => x.Name == name);
                if (p != null)
                    request.Parameters.Remove(p);
            }
        }

        /// <summary>
        /// Makes Newtonsoft.Json produce UTC DateTime values, through both the serializer's zone
        /// handling and EpDateTimeConverter parsing with AdjustToUniversal; EpEmptyIntConverter is
        /// registered alongside them.
        /// </summary>
        protected class EpJsonSerializer : RestSharp.Portable.Deserializers.JsonDeserializer
        {
            protected override void ConfigureSerializer(Newtonsoft.Json.JsonSerializer serializer)
            {
                serializer.DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc;
                serializer.Converters.Add(new EpDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AdjustToUniversal });
                serializer.Converters.Add(new EpEmptyIntConverter());
            }
        }
    }
}
