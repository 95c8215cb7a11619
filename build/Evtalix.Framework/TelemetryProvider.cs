using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Evtalix.Framework.Events;
using Evtalix.Framework.Licensing;
using Microsoft.ApplicationInsights.Channel;
using NLog;

namespace Evtalix.Framework
{
    public class TelemetryProvider : ITelemetryProvider
    {
        // ReSharper disable once InconsistentNaming
        private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        public TelemetryProvider()
        {
        }

        private string DescriptionLoader(Exception exception)
        {
            var sb = new StringBuilder();
            ReportABugRequest.AppendExceptionDetails(sb, exception);

            // Append log file and preferences
            try
            {
                string logFile = ReportABugRequest.GetLogFilePath();
                if (File.Exists(logFile))
                {
                    // NLog Log file is already open and has exclusive acccess, use share flags to bypass
                    // FileShare.ReadWrite seems to work
                    using (FileStream fs = File.Open(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (StreamReader logReader = new StreamReader(fs))
                    {
                        if (logReader.BaseStream.Length > 1024 * 128) // 128KB
                        {
                            logReader.BaseStream.Seek(-(1024 * 128), SeekOrigin.End); // Limit to the last 128KB
                        }
                        string line;
                        while ((line = logReader.ReadLine()) != null)
                        {
                            sb.AppendLine(line);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                sb.AppendLine("An error collectin log files: " + ex.Message);
                _logger.Warn(ex, "An error collectin log files.");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Time span until the next flush.
        /// </summary>
        private TimeSpan _flushInterval;

        /// <summary>
        /// Timer which flushes the events.
        /// </summary>
        private System.Threading.Timer _flushTimer;

        /// <summary>
        /// Provides generic process, machine, user data.
        /// </summary>
        public TelemetryContext Context { get; } = new TelemetryContext();

        public void Configure(string appId)
        {
            if (DisableTelemetry) { return; }
        }

        private void Callback(object state)
        {
            try
            {
                Flush();
            }
            catch (Exception ex)
            {
                _logger.Warn(ex);
            }
            finally
            {
                _flushTimer.Change((long)_flushInterval.TotalMilliseconds, Timeout.Infinite);
            }
        }

        public void TrackRequest(string url, DateTime now, TimeSpan elapsed, string responseCode, bool success)
        {
            if (DisableTracking) return;
        }

        public void TrackMetric(TelemetryMetric metric, long value = 1)
        {
            if (DisableTracking) return;
        }

        public void TrackEvent(TelemetryEvent telemetryEvent, string value = null)
        {
            if (DisableTracking) return;
        }

        public void Track(ITelemetry telemetry)
        {
            if (DisableTracking) return;
        }

        public void TrackActionInvoke(string action)
        {
            if (DisableTracking) return;
        }

        public void TrackNotification(string message)
        {
            if (DisableTracking) return;
        }

        public void TrackViewModelActivated(string viewModelType)
        {
            if (DisableTracking) return;
        }

        public void TrackPageView(TelemetryViews page)
        {
            if (DisableTracking) return;
        }

        public void TrackFeature(TelemetryFeatures feature)
        {
            if (DisableTracking) return;
        }

        public void TrackUnhandledException(Exception ex, string source = null)
        {
            if (DisableTracking) return;
        }

        public void TrackAsNonCriticalException(Exception ex, string source = null)
        {
            if (DisableTracking) return;
        }

        public void TrackAsCriticalException(Exception exception, string source = null)
        {
            if (DisableTracking) return;

            // Don't report exceptions which we have previously been asked not to track
            // with the 'IDoNotReportABug' interface.
            if (exception is WebException || exception is HttpRequestException || exception is IDoNotReportABug || exception is EntityNotFoundException || exception is OperationCanceledException)
            {
                return;
            }
            // Inspect the exception and its inner exceptions.
            bool hasUnreportedInnerException = GetInnerExceptions(exception).Any(ex =>
                ex is WebException ||
                ex is HttpRequestException ||
                ex is IDoNotReportABug ||
                ex is EntityNotFoundException ||
                ex is OperationCanceledException);

            // don't log network, login or not reported errors
            if (hasUnreportedInnerException) return;
        }

        private static IEnumerable<Exception> GetInnerExceptions(Exception exception)
        {
            if (exception == null)
                yield break;

            yield return exception;

            while (exception.InnerException != null)
            {
                exception = exception.InnerException;
                yield return exception;
            }
        }

        /// <summary>
        /// Sets the product code in the context and applies the context.
        /// </summary>
        public void InitFromProductCode(string productCode)
        {
            Context.OutlookProductCode = productCode;

            // Make sure our context is cleaned up and sent properly
            ApplyContext();
        }

        /// <summary>
        /// Sets the service and its version in the context and applies the context.
        /// </summary>
        public void InitFromServiceVersion(string service, string version)
        {
            Context.Service = service;
            Context.ServiceVersion = version;

            // Make sure our context is cleaned up and sent properly
            ApplyContext();
        }

        /// <summary>
        /// Applies the context.
        /// </summary>
        public void Flush()
        {
            ApplyContext();
        }

        /// <summary>
        /// Telemetry is disabled when <see cref="DisableTelemetry"/> is true.
        /// </summary>
        public bool DisableTelemetry { get; set; } = true;

        /// <summary>
        /// Tracking is disabled when <see cref="DisableTracking"/> is true.
        /// </summary>
        public bool DisableTracking { get; set; } = true;

        public void ApplyContext()
        {
            if (DisableTelemetry)
                return;
        }
    }
}
