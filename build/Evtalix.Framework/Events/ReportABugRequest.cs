using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NLog;
using NLog.Targets;

namespace Evtalix.Framework.Events
{
    /// <summary>
    /// Asks to open the bug report window. Also builds the report text: the exception details and
    /// the log file the report attaches.
    /// </summary>
    public class ReportABugRequest : EventBase
    {
        /// <summary>
        /// Appenders of product details (for example the connection settings): each adds its lines
        /// to every report body.
        /// </summary>
        public static IList<Action<StringBuilder>> AppendReportActions { get; } = new List<Action<StringBuilder>>();

        /// <summary>
        /// The text of a bug report: a greeting and a place for the steps, the environment
        /// (version, OS), what the appenders add, then the details of exception when there is one.
        /// </summary>
        public static StringBuilder BuildBody(Exception exception)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Hello,");
            sb.AppendLine();
            sb.AppendLine("Steps for reproduce:");
            sb.AppendLine();
            sb.AppendLine("This report also contains technical information about the state of the application.");
            sb.AppendLine();
            sb.AppendLine("Environment:");
            sb.AppendLine("Version: " + EvtalixApplication.GetVersionString());
            sb.AppendLine("OS Version: " + EvtalixApplication.GetOSVersion());
            foreach (var append in AppendReportActions)
            {
                append(sb);
            }

            if (exception != null)
            {
                sb.AppendLine();
                AppendExceptionDetails(sb, exception);
            }

            return sb;
        }

        /// <summary>
        /// Appends type, message and stack trace of the exception and of each inner exception.
        /// </summary>
        public static void AppendExceptionDetails(StringBuilder sb, Exception exception)
        {
            for (var ex = exception; ex != null; ex = ex.InnerException)
            {
                sb.AppendLine($"{ex.GetType().FullName}: {ex.Message}");
                sb.AppendLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// The file the configured NLog file target writes to, else log.txt in the product folder.
        /// </summary>
        public static string GetLogFilePath()
        {
            var fileTarget = LogManager.Configuration?.AllTargets.OfType<FileTarget>().FirstOrDefault();

            return fileTarget != null
                ? Path.GetFullPath(fileTarget.FileName.Render(LogEventInfo.CreateNullEvent()))
                : Path.Combine(EvtalixApplication.GetProductFolder(), "log.txt");
        }
    }
}
