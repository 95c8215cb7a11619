using System;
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
