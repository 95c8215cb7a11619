/*
 * Records each service request's timing and outcome, and sets the service name and version
 * reported.
 */
using System;

namespace Evtalix.Framework.Licensing
{
    public interface ITelemetryProvider
    {
        void TrackRequest(string url, DateTime now, TimeSpan elapsed,
            string responseCode, bool success);

        void InitFromServiceVersion(string service, string version);
    }
}
