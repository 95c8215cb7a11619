using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Services.Exceptions;
using NLog;

namespace Evtalix.Services
{
    /// <summary>
    /// Base of the service clients' message handlers: logs each request and its answer, reports
    /// it to telemetry, and turns the answers that mean the same for every service into their
    /// exceptions (401 Unauthorized, 403 Forbidden, 404 EntityNotFound, 429
    /// ServiceQuotaExceeded). Other answers go back to the derived handler as they are.
    /// </summary>
    public class LoggedHttpMessageHandler : DelegatingHandler
    {
        private static readonly Logger _logger = LogManager.GetLogger("LoggedHttpMessageHandler");

        private readonly ITelemetryProvider _telemetryProvider;

        public LoggedHttpMessageHandler(HttpMessageHandler handler, ITelemetryProvider telemetryProvider) : base(handler)
        {
            _telemetryProvider = telemetryProvider;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var started = DateTime.Now;
            var watch = Stopwatch.StartNew();
            _logger.Debug("{0} {1}", request.Method, request.RequestUri);

            var response = await base.SendAsync(request, cancellationToken);

            _logger.Debug("{0} {1}: {2} in {3} ms", request.Method, request.RequestUri, (int)response.StatusCode, watch.ElapsedMilliseconds);
            _telemetryProvider?.TrackRequest(request.RequestUri.GetLeftPart(UriPartial.Path), started, watch.Elapsed,
                ((int)response.StatusCode).ToString(), response.IsSuccessStatusCode);

            var message = $"{request.Method} {request.RequestUri.AbsolutePath}: {(int)response.StatusCode} {response.ReasonPhrase}";
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw new UnauthorizedException();
                case HttpStatusCode.Forbidden:
                    throw new ForbiddenException(message);
                case HttpStatusCode.NotFound:
                    throw new EntityNotFoundException(message);
                case (HttpStatusCode)429:
                    throw new ServiceQuotaExceededException(message);
            }

            return response;
        }
    }
}
