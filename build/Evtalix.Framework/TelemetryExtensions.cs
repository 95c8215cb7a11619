/*
 * Three extension methods report exceptions to Application Insights with a chosen severity, mark
 * each as either unhandled or handled in user code, and tag it with a "source" property. Two plain
 * static methods pass initialization values to the Telemetry member of EvtalixApplication.
 * TrackEvent sends an enum member's name as the event name.
 */
using System;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;

namespace Evtalix.Framework
{
    public static class TelemetryExtensions
    {
        /// <summary>
        /// We call this on the root dispatcher exception of the app.
		/// It's not likely that the app will survive beyond this.
        /// </summary>
        public static void TrackUnhandledException(this TelemetryClient telemetryClient, Exception ex, string source = null)
        {
            var telemetry = new ExceptionTelemetry(ex);
            telemetry.SeverityLevel = SeverityLevel.Critical;
            telemetry.HandledAt = ExceptionHandledAt.Unhandled;
            // The source is stored under the "source" key even when the caller leaves it at its
            // default of null.
            telemetry.Properties["source"] = source;
            telemetryClient.TrackException(telemetry);
        }

        /// <summary>
        /// Handled exceptions that are recoverable are not that important.
        /// </summary>
        public static void TrackAsNonCriticalException(this TelemetryClient telemetryClient, Exception ex, string source = null)
        {
            var telemetry = new ExceptionTelemetry(ex);
            telemetry.SeverityLevel = SeverityLevel.Warning;
            telemetry.HandledAt = ExceptionHandledAt.UserCode;
            telemetry.Properties["source"] = source;
            telemetryClient.TrackException(telemetry);
        }

        /// <summary>
        /// Same Critical severity as the unhandled path, but marked UserCode, which keeps serious
        /// caught failures apart from ones that reach the root dispatcher.
        /// </summary>
        public static void TrackAsCriticalException(this TelemetryClient telemetryClient, Exception ex, string source = null)
        {
            var telemetry = new ExceptionTelemetry(ex);
            telemetry.SeverityLevel = SeverityLevel.Critical;
            telemetry.HandledAt = ExceptionHandledAt.UserCode;
            telemetry.Properties["source"] = source;
            telemetryClient.TrackException(telemetry);
        }

        /// <summary>
        /// Just tell us who this visitor is.
        /// </summary>
        public static void InitFromProductCode(string productCode)
        {
            // These are not extension methods, so they are called on TelemetryExtensions directly
            // rather than on a client.
            EvtalixApplication.Telemetry.InitFromProductCode(productCode);
        }

        public static void InitFromServiceVersion(string service, string version)
        {
            EvtalixApplication.Telemetry.InitFromServiceVersion(service, version);
        }

        /// <summary>
        /// The enum member's name becomes the event name, so TelemetryEvents.NewExplorerAdded is
        /// sent as "NewExplorerAdded". Renaming a member changes the reported name.
        /// </summary>
        public static void TrackEvent(this TelemetryClient telemetryClient, TelemetryEvents ev) => telemetryClient.TrackEvent(ev.ToString());
    }

    public enum TelemetryEvents
    {
        NewExplorerAdded
    }
}
