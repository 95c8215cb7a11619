/*
 * Talks to a Redmine server's shared API over RestSharp, with every request going through Execute.
 * Execute builds a fresh client against the configured root and, except for public paths, attaches
 * a key taken from settings or fetched once with basic credentials. GetResourceName turns a model
 * type into a relative path; Get deserializes one XML document, and All reads a list document item
 * by item. Users, custom fields, settings and office data are each loaded once into AsyncLazy
 * caches, which InvalidateCache replaces with fresh ones. The version checks gate features on the
 * plugin version from public settings and fall back to disabled when those settings can't be read.
 */
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Infrastructure;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Redmine.ClientModel;
using Evtalix.Services;
using NLog;
using Nito.AsyncEx;
using User = Redmine.Net.Api.Types.User;
using Version = System.Version;
using Redmine.Net.Api;
using Redmine.Net.Api.Types;
using RestSharp.Portable;
using RestSharp.Portable.Authenticators;
using RestSharp.Portable.HttpClient;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Evtalix.Redmine.SharedApi
{
    public class SharedApiClient : IRedmineOfficeClient
    {
        private readonly ClientSettings _settings;
        /// <summary>
        /// These four caches are replaced together by InvalidateCache. Each loads on its first
        /// await, and later awaits get the same result, including a fault, since Nito's AsyncLazy
        /// keeps a failed task under its default flags.
        /// </summary>
        private AsyncLazy<IList<CustomFieldExt>> _customFields;
        private AsyncLazy<IList<UserEx>> _users;
        private AsyncLazy<SharedApiSettings> _config;
        private AsyncLazy<RedmineOffice> _redmineOffice;
        private readonly ITelemetryProvider _telemetryProvider;
        private RedmineCustomHttpClientFactory _httpClientFactory;
        private readonly HttpBasicAuthenticator _httpBasicAuthenticator;
        /// <summary>
        /// Set from settings when an API key is configured; otherwise Execute fills it on the first
        /// authenticated request. InvalidateCache leaves it alone, so it lasts for the client's
        /// lifetime.
        /// </summary>
        private string _apiKey;

        private static readonly ILogger _logger = LogManager.GetLogger("SharedApiClient");

        public SharedApiClient(ClientSettings settings, ITelemetryProvider telemetryProvider)
        {
            _settings = settings;
            _telemetryProvider = telemetryProvider;
            _httpClientFactory = new RedmineCustomHttpClientFactory { TelemetryProvider = telemetryProvider };
            _httpBasicAuthenticator = new HttpBasicAuthenticator();
            _apiKey = settings.UseApiKey ? settings.ApiKey : null;
            // Prepares the caches so that the first getter call triggers loading; nothing is
            // fetched here.
            InvalidateCache();
        }

        public void InvalidateCache()
        {
            _customFields = new AsyncLazy<IList<CustomFieldExt>>(() => GetCustomFieldsInternal());
            _users = new AsyncLazy<IList<UserEx>>(() => GetUsersInternal());
            _config = new AsyncLazy<SharedApiSettings>(() => GetSettingsInternal());
            _redmineOffice = new AsyncLazy<RedmineOffice>(() => GetRedmineOfficeInternal());
        }

        public async Task<bool> IsAllow()
        {
            var config = await GetConfig();
            // False whenever the public settings could not be read, because the fallback has
            // ApiEnabled off.
            return config.Public.ApiEnabled;
        }

        public async Task<bool> IsAllowGetProjects()
        {
            var config = await GetConfig();
            var publicSettings = config.Public;
            // An empty version returns false before parsing; System.Version needs at least a major
            // and a minor part.
            if (!publicSettings.ApiEnabled || publicSettings.Version.IsNullOrEmpty())
            {
                return false;
            }

            try
            {
                // Example: "0.0.5" parses to 0.0.5, which is at least 0.0.4, so the result is
                // true, while "0.0.3" gives false. A single number such as "1", or text, throws
                // and lands in the catch, which returns false.
                var version = new Version(publicSettings.Version);
                var requiredVersion = new Version(0, 0, 4);
                return version >= requiredVersion;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"An error while parse version of Shared API {publicSettings.Version}");
                return false;
            }
        }

        public async Task<bool> IsAllowGetStatusTransitions()
        {
            var config = await GetConfig();
            var publicSettings = config.Public;
            if (!publicSettings.ApiEnabled || publicSettings.Version.IsNullOrEmpty())
            {
                return false;
            }

            try
            {
                var version = new Version(publicSettings.Version);
                // Parts compare as numbers, so "0.0.10" passes this 0.0.6 check even though it
                // sorts lower as text.
                var requiredVersion = new Version(0, 0, 6);
                return version >= requiredVersion;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"An error while parse version of Shared API {publicSettings.Version}");
                return false;
            }
        }

        public async Task<IList<UserEx>> GetUsers()
        {
            return await _users;
        }

        protected async Task<IList<UserEx>> GetUsersInternal()
        {
            var users = await All<UserEx>();

            return users;
        }

        protected async Task<IList<CustomFieldExt>> GetCustomFieldsInternal()
        {
            return await All<CustomFieldExt>();
        }

        public async Task<IList<CustomFieldExt>> GetCustomFields()
        {
            return await _customFields;
        }

        /// <summary>
        /// Public settings are fetched first, then shared settings, one after the other. Both
        /// helpers catch every exception, so the cached config completes even when the server
        /// fails.
        /// </summary>
        protected async Task<SharedApiSettings> GetSettingsInternal()
        {
            return new SharedApiSettings
            {
                Public = await GetPublicSettingsInternal(),
                Shared = await GetSharedSettings()
            };
        }

        protected async Task<SharedSettings> GetSharedSettings()
        {
            try
            {
                return await Get<SharedSettings>();
            }
            catch (Exception)
            {
                // Any failure yields an empty settings object whose strings are null.
                return new SharedSettings();
            }
        }

        protected async Task<PublicSettings> GetPublicSettingsInternal()
        {
            try
            {
                var publicSettings = await Get<PublicSettings>();

                return publicSettings;
            }
            catch (HttpRequestException e)
            {
                // Execute passes HttpRequestException through unwrapped, so its message can be
                // checked here: one containing 404 is logged as a warning, and any other as an
                // error.
                if (e.Message.Contains("404"))
                {
                    _logger.Warn("Redmine Shared API not found.");
                }
                else
                {
                    _logger.Error("Redmine Shared API error.", e);
                }
            }
            catch (EntityNotFoundException)
            {
                _logger.Warn("Redmine Shared API not found.");
            }
            catch (Exception e)
            {
                _logger.Error(e, "Redmine Shared API error.");
            }

            // Reached after any failure. ApiEnabled false makes IsAllow false, and version 0.0.1
            // is below both feature thresholds.
            return new PublicSettings { ApiEnabled = false, Version = "0.0.1" };
        }

        public async Task<SharedApiSettings> GetConfig()
        {
            return await _config;
        }

        protected async Task<RedmineOffice> GetRedmineOfficeInternal()
        {
            try
            {
                // Same fallback as for public settings: failures are logged, and an empty
                // RedmineOffice with a null SerialNumber is returned and cached.
                return await Get<RedmineOffice>();
            }
            catch (HttpRequestException e)
            {
                if (e.Message.Contains("404"))
                {
                    _logger.Warn("Redmine Office API not found.");
                }
                else
                {
                    _logger.Error("Redmine Office API error.", e);
                }
            }
            catch (EntityNotFoundException)
            {
                _logger.Warn("Redmine Office API not found.");
            }
            catch (Exception e)
            {
                _logger.Error(e, "Redmine Office API error.");
            }

            return new RedmineOffice();
        }

        public async Task<RedmineOffice> GetRedmineOffice()
        {
            return await _redmineOffice;
        }

        public async Task<byte[]> GetIssueDetailAsPdf(string id)
        {
            // The id fills the path template; if ToId yields 42, the request goes to issues/42.pdf
            // and carries the key, since the path is not public.
            var request = new RestRequest(string.Format(GetResourceName<PdfContent>(), id.ToId()), Method.GET);
            return (await Execute(request)).RawBytes;
        }

        public class PagedList<T> where T : class, new()
        {
            public int TotalCount { get; set; }
            public IList<T> Page { get; set; }
        }

        /// <summary>
        /// Pairs the anonymous public settings with the authenticated shared settings in one cached
        /// object.
        /// </summary>
        public class SharedApiSettings
        {
            public PublicSettings Public { get; set; }
            public SharedSettings Shared { get; set; }
        }

        internal async Task<List<T>> All<T>(NameValueCollection parameters) where T : class, new()
        {
            var request = new RestRequest(GetResourceName<T>(), Method.GET);
            // Each key becomes one query string parameter. A key added several times is sent once,
            // with its values joined by commas, as NameValueCollection's indexer returns them.
            foreach (var key in parameters.AllKeys)
            {
                request.Parameters.Add(new Parameter
                {
                    Type = ParameterType.QueryString,
                    Name = key,
                    Value = parameters[key]
                });
            }

            return await All<T>(request);
        }

        internal async Task<List<T>> All<T>() where T : class, new()
        {
            var request = new RestRequest(GetResourceName<T>(), Method.GET);
            return await All<T>(request);
        }

        internal async Task<List<T>> All<T>(RestRequest request) where T : class, new()
        {
            using (var reader = XmlReader.Create(new MemoryStream((await Execute(request)).RawBytes)))
            {
                // The two Read calls step past the XML declaration onto the root list element, so
                // the body is expected to start with a declaration directly followed by the root.
                reader.Read();
                reader.Read();
                return ReadElementContentAsCollection<T>(reader);
            }
        }

        internal async Task<T> Get<T>(params string[] args) where T : new()
        {
            var request = new RestRequest(GetResourceName<T>(), Method.GET);

            var response = await Execute(request);
            using (var stream = new MemoryStream(response.RawBytes))
            {
                // The whole body is deserialized as T, so the root element must match T's XmlRoot,
                // for example settings for PublicSettings.
                var deserializer = new XmlSerializer(typeof(T));
                return (T)deserializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Maps a model type to a path relative to the server root; User and UserEx share one path.
        /// </summary>
        internal string GetResourceName<T>()
        {
            var type = typeof(T);
            if (type == typeof(CustomFieldExt))
            {
                return "shared/custom_fields.xml";
            }
            if (type == typeof(User))
            {
                return "shared/users.xml";
            }
            if (type == typeof(UserEx))
            {
                return "shared/users.xml";
            }
            if (type == typeof(TaskStatusTransition))
            {
                return "shared/workflow/transitions.xml";
            }
            if (type == typeof(PublicSettings))
            {
                return "public/settings.xml";
            }
            if (type == typeof(SharedSettings))
            {
                return "shared/settings.xml";
            }
            if (type == typeof(PdfContent))
            {
                // A template whose {0} the caller fills with string.Format.
                return "issues/{0}.pdf";
            }
            if (type == typeof(CurrentUserWrapper))
            {
                // JSON rather than XML; Execute reads it through the client's typed Execute
                // instead of XmlSerializer.
                return "users/current.json";
            }
            if (type == typeof(RedmineOffice))
            {
                return "evtalix/outlook.xml";
            }

            // Any other type falls back to its full type name in lower case, so a type Foo.Bar
            // gives foo.bar.
            return type.ToString().ToLower();
        }

        internal protected async Task<IRestResponse> Execute(RestRequest request)
        {
            try
            {
                // A new RestClient for each call, all sharing the one HTTP client factory that
                // carries the telemetry provider.
                var client = new RestClient { BaseUrl = _settings.EasyProjectsRoot };
                client.HttpClientFactory = _httpClientFactory;

                // Paths starting with public are sent anonymously, with no credentials and no key
                // parameter.
                if (!request.Resource.StartsWith("public"))
                {
                    if (!_settings.UseApiKey)
                    {
                        client.Authenticator = _httpBasicAuthenticator;
                        client.Credentials = new System.Net.NetworkCredential(_settings.UserName, _settings.Password);

                        // Basic credentials are used here to learn the user's API key once: the
                        // current user record is fetched and its key is cached in _apiKey. Later
                        // calls still set basic auth but skip this lookup.
                        if (string.IsNullOrEmpty(_apiKey))
                        {
                            var meRequest = new RestRequest(GetResourceName<CurrentUserWrapper>());
                            var result = await client.Execute<CurrentUserWrapper>(meRequest);
                            _apiKey = result.Data.User.ApiKey;

                            if (string.IsNullOrEmpty(_apiKey))
                            {
                                throw new RedmineException("Can't find ApiKey for user");
                            }
                        }
                    }
                    // Every authenticated request carries the key as a default parameter named
                    // key; with UseApiKey on, this is the configured key set in the constructor.
                    client.DefaultParameters.Add(new Parameter { Name = "key", Value = _apiKey });
                }

                // Parameters without a name get an empty string, so no parameter goes out with a
                // null name.
                request.Parameters.Where(x => x.Name == null).ForEach(x => x.Name = string.Empty);

                return await client.Execute(request);
            }
            catch (EntityNotFoundException)
            {
                // The listed exception types pass through unchanged, so callers such as
                // GetPublicSettingsInternal can tell them apart. Anything else is wrapped in a
                // general Exception, with the original as the inner exception.
                throw;
            }
            catch (Evtalix.Services.Exceptions.UnauthorizedException)
            {
                throw;
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (Evtalix.Services.Exceptions.ServiceNotFoundException)
            {
                throw;
            }
            catch (Evtalix.Services.Exceptions.InternalServerErrorException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new Exception("Error retrieving response.  Check inner details for more info.", e);
            }
        }

        /// <summary>
        /// Re-parses the current element's full markup on a reader of its own, consumes the root
        /// start tag, then deserializes each child as T. A child that throws is logged and skipped,
        /// and one that is not a T is dropped.
        /// </summary>
        internal List<T> ReadElementContentAsCollection<T>(XmlReader reader) where T : class
        {
            var resultList = new List<T>();
            var ser = new XmlSerializer(typeof(T));

            using (var sr = new StringReader(reader.ReadOuterXml()))
            using (var reader1 = new XmlTextReader(sr))
            {
                reader1.ReadStartElement();
                while (!reader1.EOF)
                {
                    if (reader1.NodeType == XmlNodeType.EndElement)
                    {
                        reader1.ReadEndElement();
                        continue;
                    }

                    T item = null;
                    try
                    {
                        // Empty elements with attributes, such as transition items, are
                        // deserialized straight from the reader; others go through a subtree
                        // reader limited to that element.
                        if (reader1.IsEmptyElement && reader1.HasAttributes)
                        {
                            item = ser.Deserialize(reader1) as T;
                        }
                        else
                        {
                            var subReader = reader1.ReadSubtree();
                            item = ser.Deserialize(subReader) as T;
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, "Error while deserialize an item");
                    }

                    if (item != null)
                    {
                        resultList.Add(item);
                    }
                    // Moves to the next node unless the reader sits on an empty element; end tags
                    // are consumed at the top of the loop, and the loop stops at EOF.
                    if (!reader1.IsEmptyElement)
                    {
                        reader1.Read();
                    }
                }
            }

            return resultList;
        }
    }
}
