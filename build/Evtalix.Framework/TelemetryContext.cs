using System;
using Evtalix.Framework.Infrastructure;

namespace Evtalix.Framework
{
    /// <summary>
    /// Plain data carrier for telemetry, filled by callers. It holds user-identifying values such
    /// as name and e-mail, so anything that stores or sends it carries that personal data.
    /// </summary>
    public class TelemetryContext
    {
        // Application context
        /// <summary>
        /// Host application like Outlook / Excel
        /// </summary>
        public string AddinHost { get; set; }

        /// <summary>
        /// Host applciatio's version.
        /// </summary>
        public string AddinHostVersion { get; set; }

        /// <summary>
        /// Addin's current version.
        /// </summary>
        public string VersionString { get; set; }

        public bool DebugBuild { get; set; }
        /// <summary>
        /// Host application's bitness 32bit or 64bit
        /// </summary>
        public string ProccessBitness { get; set; }

        public string LanguageID { get; set; }


        // Service context
        /// <summary>
        /// User's name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// User's e-mail.
        /// </summary>
        public string UserEmail { get; set; }

        /// <summary>
        /// User's OS name.
        /// </summary>
        public string OperatingSystem { get; set; }

        /// <summary>
        /// User's RAM.
        /// </summary>
        public string TotalPhysicalMemory { get; set; }

        /// <summary>
        /// User's screen resolution.
        /// </summary>
        public string ScreenResolution { get; set; }

        public string Service { get; set; }
        public string ServiceVersion { get; set; }
        public string OutlookProductCode { get; set; }
    }
}
