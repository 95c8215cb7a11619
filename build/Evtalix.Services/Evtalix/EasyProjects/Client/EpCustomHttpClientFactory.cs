/*
 * Makes RestSharp HTTP clients send a fixed user agent and wraps the default handler in
 * EpErrorHandlingMessageHandler with the TelemetryProvider, so that property must be set before
 * handlers are created.
 */
using System.Net.Http;
using RestSharp.Portable.HttpClient.Impl;
using RestSharp.Portable;
using Evtalix.Framework.Licensing;

namespace Evtalix.EasyProjects.Client
{
    public class EpCustomHttpClientFactory : DefaultHttpClientFactory
    {
        protected override HttpMessageHandler CreateMessageHandler(IRestClient client)
        {
            client.UserAgent = "Easy Projects Client";

            return new EpErrorHandlingMessageHandler(base.CreateMessageHandler(client), TelemetryProvider);

        }


        public ITelemetryProvider TelemetryProvider { get; set; }
    }
}
