/*
 * Wraps Redmine's REST API for typed reads, writes, deletes and file uploads, with each model type
 * mapped to a relative JSON resource path by GetResourceName. Every public or internal operation
 * builds a RestRequest and funnels it through Execute. Execute creates a fresh RestClient for each
 * call, attaches the API key as a "key" query parameter and deserializes the response. When
 * settings use user name and password, the first Execute call logs in with basic auth to read the
 * user's API key from the current-user resource. It caches that key in _apiKey, so later calls on
 * the same instance reuse it.
 */
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Redmine.ClientModel;
using Evtalix.Redmine.SharedApi;
using Evtalix.Services;
using Evtalix.Services.Exceptions;
using NLog;
using RestSharp.Portable;
using RestSharp.Portable.Authenticators;
using RestSharp.Portable.HttpClient;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Evtalix.Redmine
{
    using Evtalix.Framework;
    using Evtalix.Framework.Core;
    using Evtalix.Redmine.RedmineUpApi;
    using global::Redmine.Net.Api;

    /// <summary>
    /// Represent rest client to the Redmine server.
    /// </summary>
    public class RedmineRestClient
    {
        private static readonly ILogger _logger = LogManager.GetLogger(typeof(RedmineRestClient).Name);
        private readonly ClientSettings _settings;
        private readonly SharedApiClient _sharedApiClient;
        private readonly ITelemetryProvider _telemetryProvider;
        private readonly RedmineCustomHttpClientFactory _httpClientFactory;
        private readonly HttpBasicAuthenticator _httpBasicAuthenticator;
        /// <summary>
        /// Holds the API key from settings, or stays null until Execute fetches it from the
        /// current-user resource; after that every request on this instance reuses it.
        /// </summary>
        private string _apiKey = null;
        /// <summary>
        /// Only sets the limit of the first page request in GetAll; later page offsets are computed
        /// from the limit the server reports back.
        /// </summary>
        internal int page_size = 100;

        /// <summary>
        /// Marker type: Execute&lt;EmptyResponse&gt; sends the request without deserializing a body
        /// and returns null.
        /// </summary>
        protected internal class EmptyResponse { }
        public RedmineRestClient(ClientSettings settings, SharedApiClient sharedApiClient, ITelemetryProvider telemetryProvider)
        {
            _settings = settings;
            _sharedApiClient = sharedApiClient;
            _telemetryProvider = telemetryProvider;

            _httpClientFactory = new RedmineCustomHttpClientFactory() { TelemetryProvider = telemetryProvider };
            _httpBasicAuthenticator = new HttpBasicAuthenticator();
            _apiKey = settings.UseApiKey ? settings.ApiKey : null;
        }

        internal async Task<IList<I>> GetAll<T, I>(NameValueCollection filters) where T : PagedList<I>, new() where I : new()
        {
            // A null collection short-circuits the whole chain and passes null through; a key with
            // several values arrives as the collection's comma-joined string.
            return await GetAll<T, I>(filters?.Cast<string>().ToDictionary(k => k, v => filters[v] as object));
        }

        internal async Task<IList<I>> GetAll<T, I>(Dictionary<string, object> filters = null) where T : PagedList<I>, new() where I : new()
        {
            var resourceName = await GetResourceName<T>();
            // List resources take no id, so any {0} placeholder is filled with an empty string.
            resourceName = string.Format(resourceName, string.Empty);

            var result = new List<I>();

            var request = new RestRequest(resourceName, Method.GET);

            request.AddQueryParameter("offset", 0);
            request.AddQueryParameter("limit", page_size);

            if (filters != null)
            {
                // Paging parameters from callers are ignored so they cannot override the offset
                // and limit set above.
                foreach (var key in filters.Keys.Except(new[] { "offset", "limit" }))
                {
                    request.AddQueryParameter(key, filters[key]);
                }
            }

            var response = await Execute<T>(request);

            result.AddRange(response.List);

            // Uses the server's total_count and limit, e.g. total 250 with limit 100 gives 3, so
            // the loop below requests offsets 100, 200 and 300.
            var pages = (response.total_count / response.limit) + 1;

            for (int i = 1; i <= pages; i++)
            {
                // The same request object is reused, so only the offset changes between pages
                // while filters and limit stay in place.
                request.AddOrUpdateQueryParameter("offset", response.limit * i);

                try
                {
                    var _response = await Execute<T>(request);
                    result.AddRange(_response.List);
                }
                catch (Exception e)
                {
                    // A failed page is logged and skipped, so the returned list can be partial
                    // without the caller being told.
                    _logger.Error(e, $"An error while get page {i} of list of {typeof(I)}");
                }
            }
            return result;
        }

        internal async Task<T> Get<T>() where T : class, new()
        {
            var resourceName = await GetResourceName<T>();
            var request = new RestRequest(string.Format(resourceName, string.Empty), Method.GET);
            return await Execute<T>(request);
        }

        internal async Task<T> Get<T>(int id) where T : class, new()
        {
            return await Get<T>(id, null);
        }

        /// <summary>
        /// The id fills the {0} placeholder of the resource path; unlike GetAll, every filter key
        /// is passed through unchanged, including offset and limit.
        /// </summary>
        internal async Task<T> Get<T>(int id, Dictionary<string, object> filters) where T : class, new()
        {
            var resourceName = await GetResourceName<T>();
            var request = new RestRequest(string.Format(resourceName, id), Method.GET);

            if (filters != null)
            {
                foreach (var key in filters.Keys)
                {
                    request.AddQueryParameter(key, filters[key]);
                }
            }
            return await Execute<T>(request);
        }

        public async Task<T> Update<T>(int id, T item) where T : class, new()
        {
            var resourceName = await GetResourceName<T>();
            var request = new RestRequest(string.Format(resourceName, id), Method.PUT);
            request.AddJsonBody(item);
            return await Execute<T>(request);
        }

        /// <summary>
        /// The id fills the parent placeholder, e.g. for ChecklistItemRelated it is the issue id in
        /// issues/{id}/checklists.json, and the new item is posted as JSON.
        /// </summary>
        public async Task<T> CreateRelated<T>(int id, T item) where T : class, new()
        {
            var resourceName = await GetResourceName<T>();
            var request = new RestRequest(string.Format(resourceName, id), Method.POST);
            request.AddJsonBody(item);
            return await Execute<T>(request);
        }

        public async Task Delete<T>(int id, T item) where T : class, new()
        {
            var resourceName = await GetResourceName<T>();
            var request = new RestRequest(string.Format(resourceName, id), Method.DELETE);
            // The deserialized response is discarded; the item argument is not sent.
            await Execute<T>(request);
        }

        /// <summary>
        /// Paths containing {0} expect an id from string.Format; the others are used as they are.
        /// Types not listed here throw NotImplementedException, and the method is virtual so a
        /// subclass can map more types.
        /// </summary>
        protected virtual async Task<string> GetResourceName<T>()
        {
            var type = typeof(T);

            if (type == typeof(TimeEntryActivities))
            {
                return "enumerations/time_entry_activities.json";
            }

            if (type == typeof(CurrentUserWrapper))
            {
                return "users/current.json";
            }

            if (type == typeof(TrackerList))
            {
                return string.Format("trackers.json");
            }

            if (type == typeof(EasyRedmineQueries))
            {
                return string.Format("queries.json");
            }

            if (type == typeof(EasyCrmCaseList))
            {
                return string.Format("easy_crm_cases.json");
            }

            if (type == typeof(EasyCrmCaseItem))
            {
                return "easy_crm_cases/{0}.json";
            }

            if (type == typeof(IssueNamesList))
            {
                return string.Format("issues.json");
            }

            if (type == typeof(IssueNamesItem))
            {
                return "issues/{0}.json";
            }

            if (type == typeof(ChecklistList))
            {
                return "issues/{0}/checklists.json";
            }

            if (type == typeof(ChecklistItem))
            {
                return "checklists/{0}.json";
            }

            if (type == typeof(ChecklistItemRelated))
            {
                return "issues/{0}/checklists.json";
            }

            if (type == typeof(Checklist))
            {
                return "checklists/{0}.json";
            }

            if (type == typeof(Uploads))
            {
                return "uploads.json";
            }

            if (type == typeof(ProjectList))
            {
                // The project list path depends on an asynchronous check against the shared API
                // client, so each call may query it.
                return await _sharedApiClient.IsAllowGetProjects() ? "shared/projects.json" : "projects.json";
            }

            if (type == typeof(ProjectItem))
            {
                return "projects/{0}.json";
            }
            throw new NotImplementedException();
        }

        public async Task<Upload> UploadFile(byte[] bytes, string fileName)
        {
            // Sends the file as the raw octet-stream request body, with its name in the filename
            // query string, and returns the upload object from the Uploads response.
            RestRequest request = new RestRequest(await GetResourceName<Uploads>(), Method.POST);
            request.AddHeader("Content-Type", "application/octet-stream");
            request.AddParameter("filename", fileName, ParameterType.QueryString);
            var parameter = new Parameter
            {
                ContentType = "application/octet-stream",
                Name = "file",
                Value = bytes,
                Type = ParameterType.RequestBody,
                ValidateOnAdd = false
            };
            request.Parameters.Add(parameter);
            var result = await Execute<Uploads>(request);
            return result.FileUpload;
        }

        protected internal async Task<T> Execute<T>(RestRequest request) where T : new()
        {
            RestClient httpClient = null;

            // A new RestClient is built for every call, so only _apiKey persists between requests.
            var restClient = new RestClient() { BaseUrl = _settings.EasyProjectsRoot };

            restClient.HttpClientFactory = _httpClientFactory;

            // Without an API key in settings, requests also carry basic-auth credentials, and
            // these credentials fetch the key when none is cached yet.
            if (_settings.UseApiKey == false)
            {
                restClient.Authenticator = _httpBasicAuthenticator;
                restClient.Credentials = new NetworkCredential(_settings.UserName, _settings.Password);

                if (_apiKey.IsNullOrEmpty())
                {
                    httpClient = restClient;

                    var userNameResource = await GetResourceName<CurrentUserWrapper>();
                    var userNameRequest = new RestRequest(userNameResource);
                    var res = await httpClient.Execute<CurrentUserWrapper>(userNameRequest);
                    httpClient = null;

                    var user = res?.Data;
                    // Prefers the user's api_key field and otherwise takes the first token whose
                    // Action is "api"; if neither exists, the call fails with RedmineException
                    // before the real request is sent.
                    _apiKey = user?.User?.ApiKey ?? user?.User?.Tokens?.FirstOrDefault(x => x.Action == ("api"))?.Value;

                    if (_apiKey.IsNullOrEmpty())
                        throw new RedmineException("Can't find ApiKey for user");
                }
            }

            // The key is added even in basic-auth mode, so every request is authenticated by the
            // key query parameter.
            restClient.DefaultParameters.Add(new Parameter() { Name = "key", Value = _apiKey, Type = ParameterType.QueryString });

            // Gives parameters with a null name an empty name before the request is executed.
            request.Parameters.Where(x => x.Name == null).ForEach(x => x.Name = string.Empty);


            try
            {
                if (typeof(T) == typeof(EmptyResponse))
                {
                    await restClient.Execute(request);
                    // EmptyResponse is never deserialized, so this returns null.
                    return default(T);
                }
                else if (typeof(T) == typeof(byte[]))
                {
                    var response = await restClient.Execute(request);
                    // byte[] bypasses deserialization and returns the response body as received.
                    return (T)(object)response.RawBytes;

                }
                else
                {
                    var response = await restClient.Execute<T>(request);
                    if ((response.StatusCode == HttpStatusCode.Found || response.StatusCode == HttpStatusCode.Found))
                    {
                        // On a 302, the Location header is read case-insensitively to detect a
                        // redirect to a different URL scheme than the configured root.
                        var redirectUrl = response.Headers.FirstOrDefault(x => x.Key?.ToLower() == "location").Value?.FirstOrDefault();

                        if (redirectUrl != null)
                        {
                            try
                            {
                                var uri = new Uri(redirectUrl);
                                // A scheme mismatch, e.g. an http root redirected to https, throws
                                // here; the inner catch does not handle it, so the outer catch
                                // wraps it in the generic error.
                                if (!uri.Scheme.Equals(_settings.EasyProjectsRoot.Scheme, StringComparison.InvariantCultureIgnoreCase))
                                    throw new Exception($"Protocl {_settings.EasyProjectsRoot.Scheme} of the request must be change to {uri.Scheme}.");
                            }
                            catch (UriFormatException error)
                            {
                                // A malformed Location is only logged, and the deserialized data,
                                // possibly empty, is still returned.
                                _logger.Error(error, $"An error while try get uri by redirect location {redirectUrl}");
                            }
                        }
                    }
                    return response.Data;
                }
            }
            catch (Evtalix.Framework.EntityNotFoundException)
            {
                // These known exception types are rethrown unchanged so callers can tell them
                // apart; any other exception is wrapped below with the original as its inner
                // exception.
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
            catch (InternalServerErrorException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new Exception("Error retrieving response.  Check inner details for more info.", e);
            }
        }
    }
}
