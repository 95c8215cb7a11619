using System;

namespace Evtalix.Framework.Ui.ViewModels.Common
{
    /// <summary>
    /// Design-time sample for the About window card; values are only for the designer preview.
    /// </summary>
    public class AppCardWindowViewDesignerModel : AppCardWindowViewModel
    {
        public AppCardWindowViewDesignerModel()
        {
            Version = "2.0.0.1320";
            ProductName = "QuickBooks Connector";
            Company = "Evtalix Software";
            Copyright = string.Format("Copyright © 2011-{0} Evtalix Software", DateTime.Now.Year);
            // IsExpired is true here while DaysToExpiration is 7, so the preview shows the expired
            // layout with a day count.
            DaysToExpiration = 7;
            SerialNumber = "76349340-3434-23232-4545";
            IsExpired = true;
		    IsTrial = false;

		    LicenseType = "Professional";
        }
    }
}
