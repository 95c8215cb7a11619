/*
 * Names the QBConnector product and the relative path of its license file.
 */
using Evtalix.Framework.Licensing;

namespace Evtalix.Framework.Licensing
{
    public class QBConnectorProductLicenseInfo : IProductLicenseInfo
    {
        public string LicenseFilePath => "EvtalixSoftware\\QBConnector\\license.lic";
        public LicenseProduct Product => LicenseProduct.QBConnector;
    }
}
