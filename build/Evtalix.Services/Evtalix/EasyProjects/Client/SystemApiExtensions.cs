/*
 * Extension methods on EpRestApi check reachability, post credentials and fetch the current user
 * through api.Execute. Each first resets process-wide TLS and Expect-100 settings. Connect and
 * authenticate turn a DNS name-resolution failure into ServiceNotFoundException and let other
 * errors through.
 */
using Evtalix.EasyProjects.Client.Model;
using Evtalix.Services.Exceptions;
using NLog;
using RestSharp.Portable;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Client
{
    public static class SystemApiExtensions
    {
        public static async Task IsConnected(this EpRestApi api)
        {
            UpdateSecurityProtocol();

            try
            {
                RestRequest request = new RestRequest("system/tryconnect", Method.Get);

                await api.Execute<EpRestApi.EmptyResponse>(request);
            }
            catch (HttpRequestException x)
            when ((x.InnerException as WebException)?.Status.ToString().Equals("NameResolutionFailure") ?? false)
            {
                // The filter compares the status by enum name; with a null inner exception or
                // another status it is false, so the original exception propagates.
                throw new ServiceNotFoundException();
            }
        }

        public static async Task<string> Authenticate(this EpRestApi api, string username, string password)
        {
            UpdateSecurityProtocol();

            try
            {
                RestRequest request = new RestRequest("authentication", Method.Post);
                request.AddParameter("username", username)
                       .AddParameter("password", password);

                await api.Execute<EpRestApi.EmptyResponse>(request);

                // Success means only that Execute did not throw; the response body is never read.
                return "";
            }
            catch (HttpRequestException x) when ((x.InnerException as WebException)?.Status.ToString().Equals("NameResolutionFailure") ?? false)
            {
                throw new ServiceNotFoundException();
            }
        }

        public static async Task<User> GetCurrentUser(this EpRestApi api)
        {
            UpdateSecurityProtocol();
            // Unlike the calls above, a DNS failure here surfaces as the raw HttpRequestException.
            RestRequest request = new RestRequest("system/currentuser");

            return await api.Execute<User>(request);
        }

        public static void UpdateSecurityProtocol()
        {
            // This setting affects every later connection in the process, not just this API's.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.Expect100Continue = false;
        }
    }
}
