using System.Text;

namespace Evtalix.Services
{
    /// <summary>
    /// Adds the connected service and its version to a bug report; the connection sets them when
    /// it connects.
    /// </summary>
    public class ReportABugAppender
    {
        public static ServiceProviders? Service { get; set; }

        public static string ServiceVersion { get; set; }

        public void AppendEpSettings(StringBuilder report)
        {
            report.AppendLine($"Service: {Service?.ToString() ?? "not connected"} {ServiceVersion}");
        }
    }
}
