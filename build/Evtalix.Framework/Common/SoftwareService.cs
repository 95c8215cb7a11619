/*
 * Asks the licence web service for a newer version and starts a downloaded installer. The check
 * compares the service's answer with IProductInfo.Version, and any exception during it, including
 * an unparseable local version, leaves UpdateAvailable false. The dismissal flag is static and set
 * from the settings by each constructor, so every instance shares it.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Evtalix.Framework.Licensing;
using NLog;

namespace Evtalix.Framework.Common
{
    /// <summary>
    /// Asks the licence web service for the latest version and downloads its installer to the
    /// temp folder. A failed check reports no update.
    /// </summary>
    public class SoftwareService : ISoftwareService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly EvtalixServicesClient _client;
        private readonly IProductInfo _info;

        public static string ProductName => ProductInfo.Current?.ProductName;

        /// <summary>
        /// The user dismissed the update notice today.
        /// </summary>
        public static bool DismissUpdateMessage { get; set; }

        public static bool UpdateDownloaded { get; set; }

        public SoftwareService(EvtalixServicesClient client, ILicenseService licenseService, IProductInfo info, CommonSettings settings)
        {
            _client = client;
            _info = info;
            LicenseService = licenseService;
            DismissUpdateMessage = settings.DateOfDismissUpdateMessage == DateTime.Today;
        }

        public ILicenseService LicenseService { get; }

        public bool UpdateAvailable { get; private set; }

        public async Task CheckForUpdatesClick()
        {
            try
            {
                var latest = await _client.GetLatestVersion(LicenseService.License.ProductCode);
                // The reply is trimmed of whitespace and surrounding quotes before parsing, so
                // "\"2.3.1\"" becomes 2.3.1, which beats a local 2.3.0. An unparseable reply
                // counts as no update, and the local version is parsed only when the reply parses.
                UpdateAvailable = Version.TryParse(latest.Trim().Trim('"'), out var version) && version > Version.Parse(_info.Version);
            }
            catch (Exception e)
            {
                _logger.Warn(e, "Checking for updates failed.");
                UpdateAvailable = false;
            }
        }

        public async Task DownloadAndInstallUpdate()
        {
            var installer = await _client.DownloadInstaller(LicenseService.License.ProductCode);

            // A null installer path means nothing is started.
            if (installer != null)
            {
                Process.Start(installer);
            }
        }
    }
}
