/*
 * Handles the application-initialized event to offer trial activation. The offer applies only to
 * the three product editions checked below, and only if the saved common settings show it has not
 * been offered yet. It also needs a license that is trial, free or unlicensed and whose expiry
 * date is before today. In that case a confirmation dialog asks the user, an activation request is
 * published on the UI thread if they confirm, and the settings flag is saved so the dialog does
 * not return.
 */
using System;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Events;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Events;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Autofac;
using Caliburn.Micro;
using NLog;
using ILicenseService = Evtalix.Framework.Common.ILicenseService;

namespace Evtalix.Office.Outlook.Ui
{
    public class GetTrialModule : IHandle<AppInitialized>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISettingsProvider _settingsProvider;
        private readonly ILicenseService _licenseService;
        private readonly IWindowManager _windowManager;
        private readonly IWebBrowserService _browserService;
        private static readonly Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        public GetTrialModule(IEventAggregator eventAggregator, ISettingsProvider settingsProvider, ILicenseService licenseService, IWindowManager windowManager, IWebBrowserService browserService)
        {
            _eventAggregator = eventAggregator;
            _settingsProvider = settingsProvider;
            _licenseService = licenseService;
            _windowManager = windowManager;
            _browserService = browserService;
        }

        public void Handle(AppInitialized message)
        {
            // Any other edition returns before settings or the license are read.
            if (!ProductInfo.Current.IsEp && !ProductInfo.Current.IsRedmine && !ProductInfo.Current.IsJira)
            {
                return;
            }
            var settings = _settingsProvider.LoadSettings<CommonSettings>();
            if (settings.IsTrialActivationDisplayed) return;

            var license = _licenseService.License;
            // With no license the flag stays unset, so the check runs again on the next
            // initialization.
            if (license == null)
            {
                return;
            }
            if (license.IsTrial || license.IsFree || license.IsNotLicensedVersion)
            {
                // A license expiring today does not qualify; only dates strictly earlier than
                // today trigger the prompt.
                if (license.ExpiredDate < DateTime.Today)
                {
                    _logger.Debug("The license '" + license.LicenseKey + "' need to be activated");
                    var result = _windowManager.ShowDialog(new ConfirmationBoxViewModel { Message = "Do you want to activate free trial version of the " + ProductInfo.Current.ProductName + "?" });
                    // ShowDialog gives a nullable bool, so a dialog closed without an answer
                    // (null) is treated the same as declining.
                    if (result == true)
                    {
                        _logger.Info("The trial license '" + license.LicenseKey + "' activated.");
                        _eventAggregator.PublishOnUIThread(new OpenGetTrialActiovationRequest());
                    }

                    // The flag is set whatever the answer, so declining also stops the prompt from
                    // appearing again.
                    settings.IsTrialActivationDisplayed = true;
                    _settingsProvider.SaveSettings(settings);
                }
            }
            _logger.Debug("ShowGetTrialModuleEvent");
        }
    }
}
