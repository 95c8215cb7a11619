/*
 * Reuses AppCardViewModel unchanged except for the title. The public constructor sets the title to
 * "About" after the base has stored the services. The protected parameterless constructor leaves
 * every service unset, for the sample-value subclass.
 */
using Evtalix.Framework.Common;
using Evtalix.Framework.Core;
using Evtalix.Framework.Licensing;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui.ViewModels.Common
{
    public class AppCardWindowViewModel : AppCardViewModel
    {
        //need for AppCardWindowViewDesignerModel
        protected AppCardWindowViewModel(){}

        public AppCardWindowViewModel(IEventAggregator eventAggregator,
            IProductInfo info, IWebBrowserService webBrowserService,
            ILicenseService licenseService, ISoftwareService softwareService)
            : base(eventAggregator, info, webBrowserService, licenseService, softwareService)
        {
            DisplayName = "About";
        }
    }
}
