/*
 * Fills a LicenseViewModel with fixed sample values through its parameterless constructor, without
 * any services.
 */
namespace Evtalix.Framework.Ui.ViewModels.Common
{
    public class LicenseViewDesignerModel : LicenseViewModel
    {
        public LicenseViewDesignerModel()
        {
            Version = "2.0.0.1320";
            ProductName = "EasyProjects to QuickBooks Connector";
            DaysToExpiration = 7;
            ShowActivationLicense = true;
            ShowExpiresOn = true;
        }
    }
}
