/*
 * Reuses LicenseViewModel unchanged as a settings tab: it passes all four services to the base,
 * replaces the display name with the settings-specific text, and reports a tab position.
 */
namespace Evtalix.Framework.Ui.ViewModels.Common
{
    using Evtalix.Framework.Common;
    using Evtalix.Framework.Core;
    using Evtalix.Framework.Licensing;
    using Evtalix.Framework.Settings;
    using Resrces;

    public class LicenseDetailViewModel : LicenseViewModel, ISettingsTabViewModel
    {
        public LicenseDetailViewModel(IProductInfo info, 
            IWebBrowserService webBrowserService, 
            ISettingsProvider settingsProvider,
            ILicenseService licenseService) 
            : base(info, webBrowserService, settingsProvider, licenseService)
        {
            DisplayName = EpUiResx.SettingsView_LicenseViewModel_DisplayName;
        }

        /// <summary>
        /// A constant, so every instance reports the same position, 999.
        /// </summary>
        public int TabOrder => 999;
    }
}
