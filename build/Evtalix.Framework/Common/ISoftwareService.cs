using System.Threading.Tasks;

namespace Evtalix.Framework.Common
{
    /// <summary>
    /// Newer versions of the product: whether one is out, and its installer.
    /// </summary>
    public interface ISoftwareService
    {
        ILicenseService LicenseService { get; }

        bool UpdateAvailable { get; }

        Task CheckForUpdatesClick();

        Task DownloadAndInstallUpdate();
    }
}
