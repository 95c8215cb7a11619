/*
 * Extension methods that return the enum member name of a TelemetryMetric or TelemetryEvent, as
 * produced by ToString.
 */
namespace Evtalix.Framework
{
    internal static class TelemetryStringExtensions
    {
        public static string GetMetricString(this TelemetryMetric metric)
        {
            return metric.ToString();
        }

        public static string GetMetricString(this TelemetryEvent telemetryEvent)
        {
            return telemetryEvent.ToString();
        }
    }
}
