/*
 * Watches incoming mail for license notifications and offers to activate the serial found in them.
 * After app initialization, if the license service says auto-activation applies, it subscribes to
 * new-mail batches. Each mail with a subject is checked in order, and scanning of the batch stops
 * at the first mail that yields a new serial.
 */
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Events;
using Evtalix.Framework.Licensing;
using Evtalix.Office.Outlook.Properties;
using Caliburn.Micro;
using NLog;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Evtalix.Office.Outlook.Ui
{
    public partial class AutoActivateLicenseByMail : IHandle<AppInitialized>
    {
        private static readonly Logger _logger = LogManager.GetLogger(nameof(AutoActivateLicenseByMail));
        private readonly ILicenseService _licenseService;
        private readonly IProductInfo _productInfo;

        private readonly string[] subjectEnds = new[]
        {
            " - Serial Number",
            " - Education License Activated",
            " - License Info",
            " - Trial activated"
        };
        private readonly string[] bodyEnds = new[]
        {
            "Evtalix Software Online Account notification system"
        };
        /// <summary>
        /// Matches a hex serial in 8-4-4-4-12 groups; the first match in the body is used.
        /// </summary>
        private string serialRegex = @"[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}";
        
        public AutoActivateLicenseByMail(OlApplicationWrapper olApplicationWrapper, ILicenseService licenseService, IProductInfo productInfo)
        {
            _olApplicationWrapper = olApplicationWrapper;
            _licenseService = licenseService;
            _productInfo = productInfo;
        }

        public void Handle(AppInitialized message)
        {
            if(!_licenseService.ShouldAutoActivation(message?.AccountInfo))
            {
                _logger.Info("No need auto activate because the license is not expired or trial.");
                return;
            }

            _olApplicationWrapper.NewMailsAsync += (sender, wrappers) =>
            {
                _logger.DoAndHandleAsNonCriticalException(async () =>
                {
                    foreach(var wrapper in wrappers)
                    {
                        if(wrapper.Subject.IsNullOrEmpty())
                        {
                            continue;
                        }

                        // False means a qualifying mail was found and the prompt was shown, so
                        // later mails in the same batch are not examined.
                        if(!await CheckMailForActivate(wrapper))
                        {
                            break;
                        }
                    }
                });
            };
        }

        /// <summary>
        /// Returns true to keep scanning unless every check passes: the subject must end with one
        /// of subjectEnds, the body must contain a bodyEnds text and a serial, and that serial must
        /// differ from the current license key. For example, subject "X - Trial activated" with the
        /// footer and a new serial passes all checks.
        /// </summary>
        private async Task<bool> CheckMailForActivate(MailItemWrapper mailItemWrapper)
        {
            if(!subjectEnds.Any(x => mailItemWrapper.Subject.EndsWith(x)))
            {
                return true;
            }

            if(!bodyEnds.Any(x => mailItemWrapper.Body.Contains(x)))
            {
                return true;
            }

            var match = Regex.Match(mailItemWrapper.Body, serialRegex, RegexOptions.IgnoreCase);
            if(!match.Success)
            {
                return true;
            }

            var serial = match.Value;
            if(_licenseService.License.LicenseKey?.Equals(serial) ?? false)
            {
                _logger.Info("License already activated.");
                return true;
            }

            // Activation runs only on Yes, but false is returned either way, so there is at most
            // one prompt per batch.
            if(MessageBox.Show(string.Format(OlResx.AutoLicenseActivate_MessageBox_Message, _productInfo.ProductName),
                string.Format(OlResx.AutoLicenseActivate_MessageBox_Title, _productInfo.ProductName),
                MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                _logger.Info("Auto activate license that was recived.");
                await _licenseService.Activate(serial);
            }

            return false;
        }
    }
}
