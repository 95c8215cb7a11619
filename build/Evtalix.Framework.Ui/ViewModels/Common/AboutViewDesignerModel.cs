using System;

namespace Evtalix.Framework.Ui.ViewModels.Common
{
    /// <summary>
    /// Design-time sample for the About view, showing the trial and expired states together.
    /// </summary>
    public class AboutViewDesignerModel : AboutViewModel
    {
        public AboutViewDesignerModel()
        {
            Version = "2.0.0.1320";
            ProductName = "EasyProjects to QuickBooks Connector";
            Company = "Evtalix Software";
            Copyright = string.Format("Copyright © 2011-{0} Evtalix Software", DateTime.Now.Year);
            DaysToExpiration = 7;
	        LicenseType = "Proffessional";
            IsExpired = true;
			IsTrial = true;
        }
    }
}
