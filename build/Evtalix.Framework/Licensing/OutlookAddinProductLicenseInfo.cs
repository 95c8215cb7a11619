/*
 * Names the Outlook add-in product and the relative path of its license file.
 */
using Evtalix.Framework.Licensing;

namespace Evtalix.Framework.Licensing
{
    public class OutlookAddinProductLicenseInfo : IProductLicenseInfo
    {
        public string LicenseFilePath => "EvtalixSoftware\\OutlookAddin\\license.lic";
        public LicenseProduct Product => LicenseProduct.OutlookAddin;
    }
}
