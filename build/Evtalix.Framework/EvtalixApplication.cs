using System;
using NLog;
using System.Reflection;
using System.IO;

namespace Evtalix.Framework
{
    public static class EvtalixApplication
    {
        // ReSharper disable once InconsistentNaming
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Defines Retrieving Method For The Version Of The Currently Executing Assembly
        /// </summary>
        public static Func<Version> GetVersion = () => typeof(EvtalixApplication).Assembly.GetName().Version;

        /// <summary>
        /// Defines Retrieving Method For The Build Date
        /// </summary>
        public static Func<DateTime> GetReleaseDate = GetBuildDate;

        /// <summary>
        /// Defines A Method Of Retrieving The Execution Assembly
        /// </summary>
        public static Func<Assembly> GetEntryAssembly = () => Assembly.GetEntryAssembly();

        /// <summary>
        /// Defines The Company Folder Used In The Application Data Folders
        /// </summary>
        /// <remarks> Default Is Evtalix </remarks>
        public static string CompanyFolder = "Evtalix";

        /// <summary>
        /// Defines The Product Folder Used In The Application Data Folders
        /// </summary>
        /// <remarks> Default Is Framework </remarks>
        public static string ProductFolder = "Framework";

        /// <summary>
        /// Defines The Product Name
        /// </summary>
        /// <remarks> Default Is Addin </remarks>
        public static string ProductName = "Addin";

        //=====================================================================

        public static string GetApplicationBasePath()
        {
            return System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase.TrimEnd('\\') + @"\";
        }

        /// <summary>
        /// Return The Product Folder Relative To <see cref="Environment.SpecialFolder.ApplicationData"/>
        /// </summary>
        /// <remarks> Example: "Company\Product" </remarks>
        public static string AppDataProductFolder
        {
            get { return CompanyFolder + @"\" + ProductFolder; }
        }

        /// <summary>
        /// Return Folder For Storing Shared AppData In <see cref="Environment.SpecialFolder.ApplicationData"/>
        /// </summary>
        /// <remarks> Example: "c:\users\data\appdata\Company\Product" </remarks>
        public static string GetProductFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CompanyFolder, ProductFolder);
        }

        /// <summary>
        /// Return Folder For Storing Per-User AppData In <see cref="Environment.SpecialFolder.LocalApplicationData"/>
        /// </summary>
        /// <remarks> Example: "c:\users\data\appdata\Company\Product" </remarks>
        public static string GetProductFolderLocal()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CompanyFolder, ProductFolder);
        }

        /// <summary>
        /// Return Folder For Storing Shared AppData In <see cref="Environment.SpecialFolder.ApplicationData"/>
        /// </summary>
        /// <remarks> Example: "c:\users\data\appdata\Company" </remarks>
        public static string GetCompanyAppDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CompanyFolder);
        }

        /// <summary>
        /// Returns folder where product installers should be downloaded.
        /// </summary>
        /// <example>c:\windows\temp\Company</example>
        public static string GetTempFolder()
        {
            return Path.Combine(Path.GetTempPath(), CompanyFolder);
        }

        /// <summary>
        /// Returns Environment.OSVersion.VersionString and 64bit or 32bit.
        /// </summary>
        public static String GetOSVersion()
        {
            return String.Format("{0} {1}", Environment.OSVersion.VersionString,
                Environment.Is64BitOperatingSystem ? " 64bit" : " 32bit");
        }

        public static String GetVersionString()
        {
            return String.Format("{0} {1}", GetVersion(), GetProcessBitness());
        }

        public static String GetProcessBitness()
        {
            return !Environment.Is64BitProcess ? " 32bit" : " 64bit";
        }

        /// <summary>
        /// Retrieves the date at which the assembly was built from its informational version.
        /// If the value can not be determined, then this method returns a fallback seed date estimate.
        /// </summary>
        private static DateTime GetBuildDate()
        {
            AssemblyInformationalVersionAttribute attribute = (AssemblyInformationalVersionAttribute)typeof(EvtalixApplication).Assembly.GetCustomAttribute(typeof(AssemblyInformationalVersionAttribute));

            if (attribute == null)
            {
                _logger.Warn("Build date not found.");
                return new DateTime(2016, 10, 13);
            }

            var infoVersion = attribute.InformationalVersion;

            const string buildVersionMetadataPrefix = "Built on ";
            int value = infoVersion.LastIndexOf(buildVersionMetadataPrefix);
            if (infoVersion.Length < 19 || value == -1)
            {
                _logger.Warn("Build date string not found.");
                return new DateTime(2016, 10, 13);
            }

            var buildDate = infoVersion.Substring(value + buildVersionMetadataPrefix.Length);
            _logger.Debug($"Built on {buildDate}");
            DateTime parsedDate;
            if (!DateTime.TryParseExact(buildDate, "yyyy'-'MM'-'dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsedDate))
            {
                _logger.Warn("Build date string could not be parsed.");
                return new DateTime(2016, 10, 13);
            }
            return parsedDate;
        }

        /// <summary>
        /// Indicates whether code is running inside a unit test.
        /// </summary>
        private static bool _inUnitTestRunner = false;
        public static bool InUnitTestRunner
        {
            get { return _inUnitTestRunner; }
            set
            {
                _inUnitTestRunner = value;
                // Disable feedback if Unit Testing
                if (value)
                {
                    Telemetry.DisableTelemetry = true;
                }
            }
        }

        /// <summary>
        /// Provide access to telemetry like system information.
        /// </summary>
        public static readonly TelemetryProvider Telemetry = new TelemetryProvider();
    }
}
