// Stand-in for RestSharp.Portable (HttpClient, authenticators, JSON): RestClient sends a RestRequest
// through an HttpClient that its HttpClientFactory builds, and reads JSON with Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp.Portable.Deserializers;
using RestSharp.Portable.HttpClient.Impl;

namespace RestSharp.Portable
{
    public interface IRestClient
    {
        string UserAgent { get; set; }
        ICredentials Credentials { get; set; }
        CookieContainer CookieContainer { get; set; }
    }

    /// <summary>Adds credentials to a request before it is sent.</summary>
    public interface IAuthenticator
    {
        void Authenticate(IRestClient client, HttpRequestMessage request);
    }
}

namespace RestSharp.Portable.Authenticators
{
    /// <summary>Sends the client's Credentials for the request address as an Authorization: Basic header.</summary>
    public class HttpBasicAuthenticator : IAuthenticator
    {
        public void Authenticate(IRestClient client, HttpRequestMessage request)
        {
            var credential = client.Credentials?.GetCredential(request.RequestUri, "Basic");
            if (credential == null)
                return;
            var pair = Encoding.UTF8.GetBytes(credential.UserName + ":" + credential.Password);
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(pair));
        }
    }
}

namespace RestSharp.Portable.Deserializers
{
    public class JsonDeserializer : IDeserializer
    {
        public T Deserialize<T>(IRestResponse response)
        {
            var serializer = new JsonSerializer();
            ConfigureSerializer(serializer);
            using (var reader = new JsonTextReader(new StreamReader(new MemoryStream(response.RawBytes ?? new byte[0]), Encoding.UTF8)))
                return serializer.Deserialize<T>(reader);
        }

        protected virtual void ConfigureSerializer(JsonSerializer serializer)
        {
        }
    }
}

namespace RestSharp.Portable.HttpClient.Impl
{
    /// <summary>Builds the HttpClient for one request; CreateMessageHandler is the place to wrap the handler.</summary>
    public class DefaultHttpClientFactory
    {
        public virtual System.Net.Http.HttpClient CreateClient(IRestClient client)
        {
            return new System.Net.Http.HttpClient(CreateMessageHandler(client), true);
        }

        protected virtual HttpMessageHandler CreateMessageHandler(IRestClient client)
        {
            var handler = new HttpClientHandler();
            if (client.CookieContainer != null)
                handler.CookieContainer = client.CookieContainer;
            if (client.Credentials != null)
                handler.Credentials = client.Credentials;
            return handler;
        }
    }
}

namespace RestSharp.Portable.HttpClient
{
    public class RestClient : IRestClient
    {
        private class Response<T> : IRestResponse<T>
        {
            public HttpStatusCode StatusCode { get; set; }
            public string ContentType { get; set; }
            public byte[] RawBytes { get; set; }
            public IEnumerable<KeyValuePair<string, IEnumerable<string>>> Headers { get; set; }
            public T Data { get; set; }
        }

        public Uri BaseUrl { get; set; }
        public string UserAgent { get; set; }
        public ICredentials Credentials { get; set; }
        public CookieContainer CookieContainer { get; set; }
        public IAuthenticator Authenticator { get; set; }
        public DefaultHttpClientFactory HttpClientFactory { get; set; } = new DefaultHttpClientFactory();
        public IList<Parameter> DefaultParameters { get; } = new List<Parameter>();

        /// <summary>Deserializers by media type of the response.</summary>
        public IDictionary<string, IDeserializer> ContentHandlers { get; } = new Dictionary<string, IDeserializer>(StringComparer.OrdinalIgnoreCase)
        {
            ["application/json"] = new JsonDeserializer(),
            ["text/json"] = new JsonDeserializer()
        };

        public async Task<IRestResponse> Execute(RestRequest request)
        {
            return await Send<object>(request, false);
        }

        public async Task<IRestResponse<T>> Execute<T>(RestRequest request)
        {
            return await Send<T>(request, true);
        }

        private async Task<Response<T>> Send<T>(RestRequest request, bool deserialize)
        {
            using (var http = HttpClientFactory.CreateClient(this))
            using (var message = CreateMessage(request))
            {
                if (!string.IsNullOrEmpty(UserAgent))
                    message.Headers.UserAgent.TryParseAdd(UserAgent);
                Authenticator?.Authenticate(this, message);

                // This stub returns every response, whatever its status code, without checking it;
                // RestSharp.Portable by default throws for a status code that is not a success
                // unless the client's IgnoreResponseStatusCode is set.
                using (var response = await http.SendAsync(message))
                {
                    var result = new Response<T>
                    {
                        StatusCode = response.StatusCode,
                        Headers = response.Headers.ToList(),
                        ContentType = response.Content?.Headers.ContentType?.MediaType,
                        RawBytes = response.Content == null ? new byte[0] : await response.Content.ReadAsByteArrayAsync()
                    };
                    if (deserialize && result.ContentType != null && ContentHandlers.TryGetValue(result.ContentType, out var handler))
                        result.Data = handler.Deserialize<T>(result);
                    return result;
                }
            }
        }

        private HttpRequestMessage CreateMessage(RestRequest request)
        {
            var all = DefaultParameters.Concat(request.Parameters).ToList();
            var files = all.Where(p => p.Value is Stream).ToList();
            var body = all.FirstOrDefault(p => p.Type == ParameterType.RequestBody);
            var bodyless = request.Method == Method.GET || request.Method == Method.DELETE;
            var form = bodyless || body != null ? new List<Parameter>() : all.Where(p => p.Type == ParameterType.GetOrPost && !files.Contains(p)).ToList();
            var query = all.Where(p => p.Type == ParameterType.QueryString || p.Type == ParameterType.GetOrPost && !form.Contains(p) && !files.Contains(p))
                .Select(p => Uri.EscapeDataString(p.Name ?? "") + "=" + Uri.EscapeDataString(Text(p.Value)));

            var baseUrl = BaseUrl.AbsoluteUri.EndsWith("/") ? BaseUrl : new Uri(BaseUrl.AbsoluteUri + "/");
            var url = new Uri(baseUrl, request.Resource).AbsoluteUri;
            var queryText = string.Join("&", query);
            if (queryText.Length > 0)
                url += (url.Contains("?") ? "&" : "?") + queryText;

            var message = new HttpRequestMessage(new HttpMethod(request.Method.ToString().ToUpperInvariant()), url);
            if (files.Count > 0)
            {
                var multipart = new MultipartFormDataContent();
                foreach (var p in form)
                    multipart.Add(new StringContent(Text(p.Value)), p.Name);
                foreach (var file in files)
                {
                    var part = new StreamContent((Stream)file.Value);
                    if (file.ContentType != null)
                        part.Headers.ContentType = MediaTypeHeaderValue.Parse(file.ContentType);
                    multipart.Add(part, file.Name, file.FileName);
                }
                message.Content = multipart;
            }
            else if (body != null)
            {
                message.Content = body.Value is byte[] bytes ? new ByteArrayContent(bytes)
                    : new StringContent(body.Value as string ?? JsonConvert.SerializeObject(body.Value), Encoding.UTF8);
                message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(body.ContentType ?? "application/json");
            }
            else if (form.Count > 0)
            {
                message.Content = new FormUrlEncodedContent(form.Select(p => new KeyValuePair<string, string>(p.Name, Text(p.Value))));
            }

            foreach (var header in all.Where(p => p.Type == ParameterType.HttpHeader))
            {
                if (message.Headers.TryAddWithoutValidation(header.Name, Text(header.Value)) || message.Content == null)
                    continue;
                message.Content.Headers.Remove(header.Name);
                message.Content.Headers.TryAddWithoutValidation(header.Name, Text(header.Value));
            }
            return message;
        }

        private static string Text(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
        }
    }
}
