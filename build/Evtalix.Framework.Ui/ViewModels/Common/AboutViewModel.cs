/*
 * Shows product details, license state and a set of web and update links for an about view. The
 * constructor stores four services. OnInitialize builds the commands. OnModelBind copies the
 * product info and the current license into bindable properties. Each setter raises a change
 * notice only when the value really differs. IsLicensed and ShowBuy are computed from IsTrial and
 * IsExpired, so those two setters also announce them. Four of the commands are static, so every
 * instance shares them and each OnInitialize replaces them.
 */
namespace Evtalix.Framework.Ui.ViewModels.Common
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows;
    using Evtalix.Framework.Common;
    using Evtalix.Framework.Core;
    using Evtalix.Framework.Licensing;
    using Resrces;

    public class AboutViewModel : ViewModelBase
    {
        private readonly IProductInfo _info;
        private readonly IWebBrowserService _webBrowserService;
        private readonly ILicenseService _licenseService;
        private readonly ISoftwareService _softwareService;

        private string _version;
        private string _productName;
        private string _company;
        private string _copyright;
        private DelegateCommand _orderCommand;
        private string _licenseType;
        private bool _isRunningGetTrial;
        private bool _isExpired;
        private bool _isTrial;
        private bool _isBeta;
        private int _daysToExpiration;
        /// <summary>
        /// Leaves all four service fields null and DisplayName unset; only the plain property
        /// setters work on an instance built this way.
        /// </summary>
        protected AboutViewModel()
        { }

        public AboutViewModel(IProductInfo info, 
            IWebBrowserService webBrowserService,
            ILicenseService licenseService,
            ISoftwareService softwareService)
        {
            _info = info;
            _webBrowserService = webBrowserService;
            _licenseService = licenseService;
            _softwareService = softwareService;
            this.DisplayName = UiResx.AboutView_Title;
        }

        public string Version
        {
            get { return _version; }
            set
            {
                // The comparison is ordinal, so a value that differs only in case still counts as
                // a change and is announced, while an identical value returns without raising
                // PropertyChanged.
                if (string.Equals(_version, value, StringComparison.Ordinal))
                {
                    return;
                }
                _version = value;
                this.OnPropertyChanged(() => Version);
            }
        }

        public string ProductName
        {
            get { return _productName; }
            set
            {
                if (string.Equals(_productName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _productName = value;
                this.OnPropertyChanged(() => ProductName);
            }
        }

        public string Company
        {
            get { return _company; }
            set
            {
                if (string.Equals(_company, value, StringComparison.Ordinal))
                {
                    return;
                }
                _company = value;
                this.OnPropertyChanged(() => Company);
            }
        }

        public string Copyright
        {
            get { return _copyright; }
            set
            {
                if (string.Equals(_copyright, value, StringComparison.Ordinal))
                {
                    return;
                }
                _copyright = value;
                this.OnPropertyChanged(() => Copyright);
            }
        }

        /// <summary>
        /// Static and assigned in OnInitialize, so it is null until some instance has been
        /// initialized, and then it is shared by every instance.
        /// </summary>
        public static DelegateCommand TechSupportCommand
        {
            get; set;
        }

        public static DelegateCommand OpenCopyrightCommand
        {
            get; set;
        }

        public static DelegateCommand OpenClentPortalCommand
        {
            get; set;
        }

        public static DelegateCommand CheckUpdatesCommand
        {
            get; set;
        }

        /// <summary>
        /// Unlike the four static commands, this one belongs to the instance and raises a change
        /// notice when replaced, so a view bound before OnInitialize still picks up the command
        /// created there.
        /// </summary>
        public DelegateCommand OrderCommand
        {
            get { return _orderCommand; }
            set
            {
                if (Equals(_orderCommand, value))
                {
                    return;
                }
                _orderCommand = value;
                this.OnPropertyChanged(() => OrderCommand);
            }
        }

        public string LicenseType
        {
            get { return _licenseType; }
            set
            {
                if (string.Equals(_licenseType, value, StringComparison.Ordinal))
                {
                    return;
                }
                _licenseType = value;
                this.OnPropertyChanged(() => LicenseType);
            }
        }

        /// <summary>
        /// Has no backing field or setter; it is true only when both IsExpired and IsTrial are
        /// false, and it depends on those setters to announce its changes.
        /// </summary>
        public bool IsLicensed => !IsExpired && !IsTrial;

        public bool IsExpired
        {
            get { return _isExpired; }
            set
            {
                if (_isExpired == value)
                {
                    return;
                }
                _isExpired = value;
                // IsLicensed and ShowBuy are computed from this flag, so bound views must be told
                // they changed as well, or they would keep showing the old licensing state.
                this.OnPropertyChanged(() => IsLicensed);
                this.OnPropertyChanged(() => ShowBuy);
                this.OnPropertyChanged(() => IsExpired);
            }
        }

        public bool IsTrial
        {
            get { return _isTrial; }
            set
            {
                if (_isTrial == value)
                {
                    return;
                }
                _isTrial = value;
                this.OnPropertyChanged(() => IsLicensed);
                this.OnPropertyChanged(() => ShowBuy);
                this.OnPropertyChanged(() => IsTrial);
            }
        }

        public bool IsBeta
        {
            get { return _isBeta; }
            set
            {
                if (_isBeta == value)
                {
                    return;
                }
                _isBeta = value;
                this.OnPropertyChanged(() => IsBeta);
            }
        }

        /// <summary>
        /// Always the negation of IsLicensed: true as soon as either flag is set.
        /// </summary>
        public bool ShowBuy => IsExpired || IsTrial;

        public int DaysToExpiration
        {
            get
            {
                return _daysToExpiration;
            }
            set
            {
                if (_daysToExpiration == value)
                {
                    return;
                }
                _daysToExpiration = value;
                this.OnPropertyChanged(() => DaysToExpiration);
            }
        }

        public bool IsRunningGetTrial
        {
            get { return _isRunningGetTrial; }
            // Private, so only code inside this class can change the running state that a view may
            // bind to.
            private set
            {
                if (_isRunningGetTrial == value)
                {
                    return;
                }
                _isRunningGetTrial = value;
                this.OnPropertyChanged(() => IsRunningGetTrial);
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // A page view is reported every time an instance initializes, not only the first time.
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.AboutView);
            TechSupportCommand = new DelegateCommand();
            TechSupportCommand.Subscribe(o =>
            {
                _webBrowserService.Open(ProductLinks.TechSupport);
            });

            OpenCopyrightCommand = new DelegateCommand();
            OpenCopyrightCommand.Subscribe(o =>
            {
                _webBrowserService.Open(ProductLinks.CopyrightLineLicensing);
            });

            // The lambda returns the software service's task rather than awaiting it, so
            // completion and any fault of that task are left to DelegateAsyncCommand.
            CheckUpdatesCommand = new DelegateAsyncCommand(() =>
            {
                return _softwareService.CheckForUpdatesClick();
            });

            OrderCommand = new DelegateCommand();
            OrderCommand.Subscribe(o =>
            {
                _webBrowserService.Open(ProductLinks.BuyLicenseOnline);
            });

            OpenClentPortalCommand = new DelegateCommand();
            OpenClentPortalCommand.Subscribe(o =>
            {
                // The portal address is requested from the license service on each execution, not
                // when the command is built, so every click uses the service's current answer.
                _webBrowserService.OpenUrlInDefaultBrowser(_licenseService.GetClientPortalWebUrl());
            });
        }

        protected override void OnModelBind()
        {
            // The license is read once, so every license-based property below comes from the same
            // object.
            var license = _licenseService.License;
            Version = _info.Version;
            ProductName = _info.ProductName;
            Company = _info.Company;
            Copyright = _info.Copyright;
            Description = _info.Description;
            // The general "G" format is used; for an enum it gives the member's name.
            LicenseType = license.LicenseType.ToString("G");
            // IsTrial and IsExpired each raise the IsLicensed and ShowBuy notices themselves, so
            // the order of these two assignments does not change the final state.
            IsTrial = license.IsTrial;
            IsExpired = license.IsFree;
            IsBeta = license.IsBeta;
            // The whole-day difference plus one, so the expiry day itself counts as remaining. For
            // a date with no time part, an expiry of today gives 0 days plus 1, which is 1. An
            // expiry three days ahead gives 4, and an expiry of yesterday gives 0.
            DaysToExpiration = (license.ExpiredDate - DateTime.Today).Days + 1;
        }

        private async Task GetTrial()
        {
            try
            {
                IsRunningGetTrial = true;
                await _licenseService.GetTrialLicense();
                await RefreshData();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "EasyProjects", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            finally
            {
                IsRunningGetTrial = false;
            }
        }

        private void CheckUpdates()
        {
            try
            {
                Uri codeBaseUri = new Uri(GetType().Assembly.CodeBase);
                string uriPath = Path.GetDirectoryName(codeBaseUri.LocalPath);
                string updaterPath = Path.Combine(uriPath, "wyUpdate.exe");
                if (!File.Exists(updaterPath))
                {
                    throw new FileNotFoundException($"Can't found {Path.GetFileName(updaterPath)}");
                }

                Process updater = new Process
                {
                    StartInfo =
                    {
                        FileName = updaterPath,
                        WindowStyle = ProcessWindowStyle.Normal
                    }
                };
                updater.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Check updates", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
    }
}
