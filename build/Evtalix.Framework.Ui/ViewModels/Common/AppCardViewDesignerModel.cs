/*
 * Fills an AppCardViewModel with fixed sample values through the protected parameterless base
 * constructor, so the card can be shown without any service. The sample includes a serial number,
 * an expired state and a non-trial state.
 */
using System;

namespace Evtalix.Framework.Ui.ViewModels.Common
{
    public class AppCardViewDesignerModel : AppCardViewModel
    {
        public AppCardViewDesignerModel()
        {
            Version = "2.0.0.1320";
            ProductName = "QuickBooks Connector";
            Company = "Evtalix Software";
            Copyright = string.Format("Copyright © 2011-{0} Evtalix Software", DateTime.Now.Year);
            DaysToExpiration = 7;
            SerialNumber = "76349340-3434-23232-4545";
            IsExpired = true;
			IsTrial = false;
	        LicenseType = "Professional";
        }
    }
}
