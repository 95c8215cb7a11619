/*
 * Concrete product info for the Easy Projects Outlook add-in. It passes true so the base fills
 * itself from attributes, then sets the license file path, the product, the display and view
 * names, and the knowledge-base and free-trial links. DefaultServiceUrl returns a template address
 * that contains an account-name placeholder.
 */
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Licensing;

namespace Evtalix.Office.Outlook.Addin
{
    public class EasyProjectsAddinProductInfo : AddinContstantsProductInfoBase
    {
        public EasyProjectsAddinProductInfo()
            : base(true)
        {
            LicenseFilePath = "EvtalixSoftware\\OutlookAddin\\license.lic";

            Product = LicenseProduct.OutlookAddin;
            StoreDisplayName = "EasyProjects";
            ViewNameSimple = "Activities";
            ViewNameDetailed = "Activities Detailed";
            TaskDisplayName = "Activity";

            Links[ProductLinks.KnowledgeBase] =
             "https://kb.vendor.example/wiki/label/WINKB/outlook+easyprojects";

            Links[ProductLinks.FreeTrial] = "https://www.vendor.example/easyprojects-outlook-addin/create-a-new-account";
        }



        public override string DefaultServiceUrl
        {
            get { return "https://YourAccountName.go.easyprojects.net/"; }
        }
    }
}
