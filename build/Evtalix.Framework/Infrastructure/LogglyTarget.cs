/*
 * NLog target that sends each rendered log message to Loggly, with the event's own properties plus
 * fixed metadata: timestamp, logger name, product, version, OS, configured server URL and license
 * details. Metadata that comes from services resolved through Caliburn.Micro's IoC is gathered
 * inside try/catch blocks, so a failing lookup only leaves its fields out. An identical message
 * repeated within a minute of the previous write is not sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.Framework.Common;
using Evtalix.Framework.Settings;
using Caliburn.Micro;
using Loggly;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Evtalix.Framework.Infrastructure
{
    [Target("Loggly")]
    public class LogglyTarget : TargetWithLayout
    {
        public int LastMessageHashCode { get; set; }

        public DateTime LastMessageTime { get; set; }

        public LogglyTarget()
        {
            LogglyConfiguration.Configure(c => c.DontUseHttps());
            // Starting an hour back makes the one-minute window already expired, so the first
            // message is sent even if its hash matches the default zero.
            this.LastMessageTime = DateTime.Now.AddHours(-1);
        }

        [RequiredParameter]
        public string InputKey { get; set; }

        /// <summary>
        /// Custom alternative location for the loggly
        /// </summary>
        public string AlternativeUrl { get; set; }
        
        protected override void Write(LogEventInfo logEvent)
        {
            // An empty or missing AlternativeUrl passes null; otherwise the URL is given exactly
            // one trailing slash, e.g. "host/logs//" becomes "host/logs/".
            var logger = new Loggly.Logger(this.InputKey, string.IsNullOrEmpty(this.AlternativeUrl) ? null : this.AlternativeUrl.TrimEnd('/') + "/");

            var message = this.Layout.Render(logEvent);
            
            Dictionary<string, object> pObject = null;
            if (logEvent.Properties != null && logEvent.Properties.Count > 0)
            {
                // Null property keys are stored under the empty string.
                pObject = logEvent.Properties.ToDictionary(
                    k => k.Key == null ? string.Empty : k.Key.ToString(), 
                    v => v.Value);
            }
            if (pObject == null)
            {
                pObject = new Dictionary<string, object>();
            }

            // These fixed fields overwrite any event property with the same key.
            pObject["timestamp"] = logEvent.TimeStamp.ToLogglyDateTime();
            pObject["logger"] = logEvent.LoggerName;
            try
            {
                // If ProductName succeeds but the version lookup throws, "product" is kept and
                // "ver" is left out.
                pObject["product"] = SoftwareService.ProductName;
                pObject["ver"] = EvtalixApplication.GetVersionString();
            }
            catch { }

            pObject["OS"] = EvtalixApplication.GetOSVersion();

            try
            {
                var settings = IoC.Get<ISettingsManager>().LoadSettings();
                if (settings.EasyProjectsRoot != null)
                {
                    pObject["ep url"] = settings.EasyProjectsRoot.AbsoluteUri;
                }
            }
            catch { }

            try
            {
                var licenseService = IoC.Get<ILicenseService>();
                pObject["pk"] = licenseService.License.ProductCode;
                pObject["trial"] = licenseService.License.IsTrial;
            }
            catch { }

            // The hash and time are updated after every call, skipped ones included, so a message
            // repeated at intervals under a minute keeps being suppressed.
            if (this.LastMessageHashCode != message.GetHashCode() || DateTime.Now.Subtract(this.LastMessageTime).TotalMinutes > 1)
            {
                logger.Log(message, logEvent.Level.Name, pObject);
            }

            this.LastMessageHashCode = message.GetHashCode();
            this.LastMessageTime = DateTime.Now;
        }
    }
}
