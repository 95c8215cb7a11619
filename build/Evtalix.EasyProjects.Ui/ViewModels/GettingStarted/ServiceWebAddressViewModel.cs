/*
 * Backs the wizard step where the user enters the service web address. Data annotations validate
 * the address, accepting an empty value or an absolute URL. OnSubmitModel writes a parsed absolute
 * address into ClientSettings.EasyProjectsRoot through the settings provider. The slide, header
 * and IsRedmine flag are initialized from ProductInfo.Current when the instance is created.
 */
using System.ComponentModel.DataAnnotations;
using Evtalix.Framework.Core;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.Resrces;

namespace Evtalix.EasyProjects.Ui.ViewModels.GettingStarted
{
    public class ServiceWebAddressViewModel : ViewModelBase
    {
        /// <summary>
        /// Both services are assigned only by the two-argument constructor; the parameterless
        /// constructor leaves them unassigned.
        /// </summary>
        private readonly ISettingsProvider _settingsProvider;
        private readonly IWebBrowserService _webBrowserService;
        private string _slide = ProductInfo.Current.IsRedmine ?
            ImagesLibrary.TypeRedmineAddress_Uri :
            ImagesLibrary.TypeEpAddress_Uri;
        private string _serviceWebAddress;
        private string _displayName = string.Format(EpUiResx.GetStarted_WebAddress_Header, ProductInfo.Current.ServiceName);
        private bool _isRedmine = ProductInfo.Current.IsRedmine;

        public string Slide
        {
            get => _slide;
            set
            {
                if(string.Equals(_slide, value, System.StringComparison.Ordinal))
                    return;
                _slide = value;
                OnPropertyChanged(nameof(Slide));
            }
        }

        /// <summary>
        /// CheckUrl is invoked by the data-annotations validator with the current property value.
        /// </summary>
        [DataType(DataType.Url)]
        [CustomValidation(typeof(ServiceWebAddressViewModel), nameof(ServiceWebAddressViewModel.CheckUrl))]
        public string ServiceWebAddress
        {
            get => _serviceWebAddress;
            set
            {
                if(string.Equals(_serviceWebAddress, value, System.StringComparison.Ordinal))
                    return;
                _serviceWebAddress = value;

                OnPropertyChanged(nameof(ServiceWebAddress));
            }
        }

        public override string DisplayName
        {
            get => _displayName;
            set
            {
                if(string.Equals(_displayName, value, System.StringComparison.Ordinal))
                    return;
                _displayName = value;
                
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public bool IsRedmine
        {
            get => _isRedmine;
            set
            {
                if(_isRedmine == value)
                    return;
                _isRedmine = value;

                OnPropertyChanged(nameof(IsRedmine));
            }
        }

        /// <summary>
        /// Passes true to the base constructor and sets none of the services.
        /// </summary>
        public ServiceWebAddressViewModel() : base(true)
        {
        }

        public ServiceWebAddressViewModel(
            ISettingsProvider settingsProvider, 
            IWebBrowserService webBrowserService)
        {
            _settingsProvider = settingsProvider;
            _webBrowserService = webBrowserService;
        }

        public static ValidationResult CheckUrl(string url, ValidationContext context)
        {
            // A null or empty address is reported as valid. Any other value is passed to
            // ConnectionViewModelBase.ValidateUrlIsAbsolute, and its result is returned unchanged.
            return string.IsNullOrEmpty(url) ? ValidationResult.Success
                : ConnectionViewModelBase.ValidateUrlIsAbsolute(url);
        }

        public void OpenCreateNewAccount()
        {
            _webBrowserService.Open(ProductLinks.CreateAccount);
        }

        protected override void OnSubmitModel()
        {
            // A blank address leaves the saved settings untouched rather than clearing the stored
            // root.
            if(string.IsNullOrEmpty(ServiceWebAddress))
                return;

            // A value that does not parse as an absolute URI is skipped and nothing is saved.
            // Otherwise the settings are loaded fresh and saved back whole, with only
            // EasyProjectsRoot replaced.
            if (System.Uri.TryCreate(ServiceWebAddress, System.UriKind.Absolute,
                out var uri))
            {
                var settings = _settingsProvider.LoadSettings<ClientSettings>();

                settings.EasyProjectsRoot = uri;

                _settingsProvider.SaveSettings(settings);
            }
        }
    }
}
