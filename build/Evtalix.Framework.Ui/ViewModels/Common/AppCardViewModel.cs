/*
 * Extends the about view model with the current license key and with actions for activation,
 * ordering, support and the client portal. The constructor keeps the event aggregator and license
 * service and passes every service to the base. OnInitialize then listens to the license service,
 * so each of its property changes reruns OnModelBind, which refreshes the base data and copies the
 * license key into SerialNumber. The Show methods either publish a ShowActivationEvent on the UI
 * thread or run commands inherited from the base class.
 */
using Evtalix.Framework.Common;
using Evtalix.Framework.Core;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Ui.Events;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui.ViewModels.Common
{
    public class AppCardViewModel : AboutViewModel
    {

        private readonly IEventAggregator _eventAggregator;
        private readonly ILicenseService _licenseService;

	    private string _serialNumber;
		public string SerialNumber
		{
			get
			{
				return _serialNumber;
			}
			set
			{
				// The change notification is raised only for a different key; null replaced by
				// null counts as unchanged.
				if (string.Equals(_serialNumber, value))
				{
					return;
				}

				_serialNumber = value;
				OnPropertyChanged(() => SerialNumber);
			}
		}

		private LicenseViewModel _licenseViewModel;
		public LicenseViewModel LicenseViewModel
		{
			get
			{
				return _licenseViewModel;
			}
			set
			{
				if (Equals(_licenseViewModel, value))
				{
					return;
				}

				_licenseViewModel = value;
				OnPropertyChanged(() => LicenseViewModel);
			}
		}
        //need for AppCardViewDesignerModel
        protected AppCardViewModel(){}

        public AppCardViewModel(IEventAggregator eventAggregator, IProductInfo info, 
            IWebBrowserService webBrowserService,
            ILicenseService licenseService,
            ISoftwareService softwareService)
            : base(info, webBrowserService, licenseService, softwareService)
        {
            _eventAggregator = eventAggregator;
            _licenseService = licenseService;
            // The card itself starts with no title; AppCardWindowViewModel replaces it with one.
            DisplayName = "";
       }

        protected override void OnInitialize()
        {
            base.OnInitialize();
           
            // A change to any license service property triggers a full rebind, not only a change
            // to License.
            _licenseService.PropertyChanged += (sender, args) => OnModelBind();
        }

	    protected override void OnModelBind()
	    {
		    base.OnModelBind();

		    // License must be set whenever a rebind runs, because its key is read with no null
		    // check.
		    SerialNumber = _licenseService.License.LicenseKey;
	    }

        public void ShowActivationLicense()
        {
            _eventAggregator.BeginPublishOnUIThread(new ShowActivationEvent());
        }

        public void ShowVolumeDiscounts()
        {
            OrderCommand.Execute(null);
        }

        public void ShowSupportCenter()
        {
            TechSupportCommand.Execute(null);
        }

        public void ShowClientPortal()
        {
            OpenClentPortalCommand.Execute(null);
        }
    }
}
