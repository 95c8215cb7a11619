using System.Net.Http;
using Evtalix.Framework.Licensing;
using Evtalix.Services;
using RestSharp.Portable;
using RestSharp.Portable.HttpClient.Impl;

namespace Evtalix.Redmine
{
    /// <summary>
    /// Builds the Redmine clients' HTTP handler: each request is logged and reported to telemetry,
    /// and 401, 403, 404 and 429 answers become the services' exceptions (LoggedHttpMessageHandler).
    /// </summary>
    public class RedmineCustomHttpClientFactory : DefaultHttpClientFactory
    {
        protected override HttpMessageHandler CreateMessageHandler(IRestClient client)
        {
            client.UserAgent = "Redmine Client";

            return new LoggedHttpMessageHandler(base.CreateMessageHandler(client), TelemetryProvider);
        }

        public ITelemetryProvider TelemetryProvider { get; set; }
    }
}
