using System;
using System.IO;
using System.Threading.Tasks;
using Evtalix.Framework.Core;
using Evtalix.Framework.Licensing;
using NLog;

namespace Evtalix.Framework.Common
{
    /// <summary>
    /// Asks the licence web service to activate a serial number, issue a trial or renew the
    /// licence, and keeps what it sends in the product's licence file. That file is the
    /// service's own format and nothing here can verify it, so the copy runs as an unlicensed
    /// one: Limited, read-only, with the notices the windows show for it.
    /// </summary>
    public class LicenseService : NotifyObjectBase, ILicenseService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly EvtalixServicesClient _client;
        private readonly IProductInfo _info;
        private ExtraLicense _license;

        public LicenseService(EvtalixServicesClient client, IProductInfo info)
        {
            _client = client;
            _info = info;
            Load();
        }

        public ExtraLicense License
        {
            get => _license;
            private set
            {
                _license = value;
                NotifyOfPropertyChange(nameof(License));
            }
        }

        private string LicenseFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _info.LicenseFilePath);

        public async Task Activate(string serialNumber)
        {
            Save(await _client.DownloadActivated(serialNumber, License.ProductCode));
        }

        public async Task GetTrialLicense()
        {
            Save(await _client.DownloadNewTrial(License.ProductCode));
        }

        public async Task UpdateFromServer()
        {
            Save(await _client.DownloadFromServer(License.LicenseKey, License.ProductCode, null, null));
        }

        public void Deactivate()
        {
            File.Delete(LicenseFile);
            Load();
        }

        /// <summary>
        /// A licence mail is worth activating while the copy is not licensed, expired or on trial.
        /// </summary>
        public bool ShouldAutoActivation(AccountInfo accountInfo)
        {
            return License.IsNotLicensedVersion || License.IsFree || License.IsTrial;
        }

        public Uri GetClientPortalWebUrl()
        {
            return new Uri(_info.Links[ProductLinks.ClientPortal]);
        }

        private void Save(Stream licence)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LicenseFile));

            using (licence)
            using (var file = File.Create(LicenseFile))
            {
                licence.CopyTo(file);
            }

            Load();
        }

        private void Load()
        {
            if (File.Exists(LicenseFile))
            {
                _logger.Warn($"The licence file {LicenseFile} can't be verified; running unlicensed.");
            }

            License = new ExtraLicense
            {
                LicenseType = LicenseType.Limited,
                ProductCode = _info.FingerPrintFunc(),
                ExpiredDate = DateTime.Today.AddDays(-1)
            };
        }
    }
}
