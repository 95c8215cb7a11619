/*
 * Turns HTTP responses from the inner handler into service exceptions. After the base handler
 * sends the request, three kinds of response raise an exception: a failing status, a final request
 * path ending in "NotFound", and a final request path that landed on a login or error page when
 * the request did not ask for it. The final request path is the one carried by the response's
 * RequestMessage, and it is compared with the path of the request as sent. Any other response is
 * returned unchanged.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Evtalix.Framework.Licensing;
using Evtalix.Services;
using Evtalix.Services.Exceptions;

namespace Evtalix.EasyProjects.Client
{
    public class EpErrorHandlingMessageHandler : LoggedHttpMessageHandler
    {
        public EpErrorHandlingMessageHandler(HttpMessageHandler handler, ITelemetryProvider telemetryProvider) : base(handler, telemetryProvider)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The original path is captured before sending so it can be compared with the
            // response's request path later; a login page that was asked for directly is not
            // treated as unauthorized.
            var requestLower = request.RequestUri.LocalPath.ToLower();
            var resultError = String.Empty;
            var response = await base.SendAsync(request, cancellationToken);
            try
            {
                // A non-success status throws HttpRequestException here, so the checks below only
                // see success statuses and the catch block handles failures.
                response.EnsureSuccessStatusCode();

                if (response.RequestMessage.RequestUri.LocalPath.EndsWith("NotFound", StringComparison.CurrentCultureIgnoreCase))
                {
                    throw new ServiceNotFoundException();
                }

                var respLower = response.RequestMessage.RequestUri.LocalPath.ToLower();
                // Example: a request to "/api/tasks" whose response path is "/loginpage.aspx"
                // throws UnauthorizedException, while a request to "/login/login" whose response
                // path ends in "login" passes through.
                if (respLower.Contains("loginpage.aspx") || respLower.EndsWith("login"))
                {
                    if (!requestLower.Contains("loginpage.aspx") && !requestLower.EndsWith("login/login"))
                    {
                        throw new UnauthorizedException();
                    }
                }

                if (respLower.Contains("errorpage.aspx"))
                {
                    throw new InternalServerErrorException("Internal Server Error. Details: " + response.RequestMessage.RequestUri.OriginalString);
                }
            }
            catch (HttpRequestException ex)
            {
                // The same page checks are repeated for failing statuses, because
                // EnsureSuccessStatusCode skipped the checks in the try block.
                if (response.RequestMessage.RequestUri.LocalPath.ToLower().Contains("loginpage.aspx") &&
                    !requestLower.Contains("loginpage.aspx"))
                {
                    throw new UnauthorizedException();
                }

                if (response.RequestMessage.RequestUri.LocalPath.ToLower().Contains("errorpage.aspx"))
                {
                    throw new InternalServerErrorException("Internal Server Error. Details: " + response.RequestMessage.RequestUri.OriginalString);
                }

                // Of the failing statuses not caught above, only 500 is mapped; every other one
                // rethrows the original HttpRequestException.
                if (response.StatusCode == HttpStatusCode.InternalServerError)
                {
                    throw new InternalServerErrorException(ex.Message + "\nServer response: " + resultError);
                }

                throw;
            }

            return response;
        }
    }
}
