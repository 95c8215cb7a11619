/*
 * Drives the login screen for a Redmine-family service, which accepts either a user name and
 * password or an API key. Whenever the service root changes, provider detection sets exactly one
 * of five provider flags for the view to bind to. CanTest allows a test only when the URL is
 * usable and the credentials for the chosen mode are complete. Test copies the form values into
 * throwaway ClientSettings, connects through an IConnection resolved in a child Autofac scope that
 * holds those settings, and reports the result through IsSuccessfull, Error and the Notificator.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Autofac;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Services;
using Evtalix.Services.Exceptions;

namespace Evtalix.EasyProjects.Ui.ViewModels.Connection
{
    public class RedmineLoginViewModel : ConnectionViewModelBase, INotifyPanel
    {
        private readonly ISettingsProvider _settingsProvider;
        private readonly ILifetimeScope _context;
        /// <summary>
        /// Provider flags: DetectServiceProvider leaves exactly one of them true, and the
        /// constructor starts with IsRedmine.
        /// </summary>
        private bool _isRedmine;
        private bool _isPlanoRedmine;
        private bool _isRedmineUp;
        private bool _isEasyRedmine;
        private bool _isChiliProject;

        [DataType(DataType.Url)]
        [Required(ErrorMessage = "Redmine URL is required")]
        [CustomValidation(typeof(RedmineLoginViewModel), "IsUrlIsDefault")]
        public override string ServiceRoot => base.ServiceRoot;

        /// <summary>
        /// Like the other four flags, this setter raises PropertyChanged only on a real change, so
        /// the reset in DetectServiceProvider notifies only the flags that drop from true.
        /// </summary>
        public bool IsRedmine
        {
            get => _isRedmine;
            set
            {
                if (_isRedmine == value)
                    return;
                _isRedmine = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsRedmine)));
            }
        }

        public bool IsPlanoRedmine
        {
            get => _isPlanoRedmine;
            set
            {
                if (_isPlanoRedmine == value)
                    return;
                _isPlanoRedmine = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsPlanoRedmine)));
            }
        }

        public bool IsRedmineUp
        {
            get => _isRedmineUp;
            set
            {
                if (_isRedmineUp == value)
                    return;
                _isRedmineUp = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsRedmineUp)));
            }
        }

        public bool IsEasyRedmine
        {
            get => _isEasyRedmine;
            set
            {
                if (_isEasyRedmine == value)
                    return;
                _isEasyRedmine = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEasyRedmine)));
            }
        }

        public bool IsChiliProject
        {
            get => _isChiliProject;
            set
            {
                if (_isChiliProject == value)
                    return;
                _isChiliProject = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsChiliProject)));
            }
        }

        public RedmineLoginViewModel()
            : base(true)
        {
        }
        /// <summary>
        /// ConnectTo is fixed to TestRailRedmine, which Test writes into the settings. IsRedmine is
        /// set before any URL is known, so one flag is true from the start.
        /// </summary>
        public RedmineLoginViewModel(ISettingsProvider settingsProvider, ILifetimeScope context, IWebBrowserService webBrowserService) : base(webBrowserService, settingsProvider)
        {
            _settingsProvider = settingsProvider;
            _context = context;
            DisplayName = "Redmine";
            ConnectTo = ConnectTo.TestRailRedmine;
            IsRedmine = true;
        }

        /// <summary>
        /// Resets all five flags, then sets the one matching RedmineProvider.GetRedmineProvider.
        /// Any result not listed falls to IsRedmine, and since every branch sets one flag, exactly
        /// one is true afterwards.
        /// </summary>
        public void DetectServiceProvider()
        {
            IsRedmine = IsChiliProject = IsPlanoRedmine = IsEasyRedmine = IsRedmineUp = false;

            switch (RedmineProvider.GetRedmineProvider(ServiceRoot))
            {

                case ServiceProviders.PlanoRedmine:
                    IsPlanoRedmine = true;
                    break;
                case ServiceProviders.EasyRedmine:
                    IsEasyRedmine = true;
                    break;
                case ServiceProviders.ChiliRedmine:
                    IsChiliProject = true;
                    break;
                case ServiceProviders.RedmineUp:
                    IsRedmineUp = true;
                    break;
                default:
                    IsRedmine = true;
                    break;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Re-runs detection on every ServiceRoot change. The subscription goes into Handlers,
            // so it is released together with the view model's other handlers.
            this.IfChanged(x => x.ServiceRoot)
                .Do(DetectServiceProvider)
                .DisposeWith(Handlers);
        }

        /// <summary>
        /// Example: in password mode, a blank password returns false. With UsedAPIKey on, the user
        /// name and password are ignored but APIKey must not be blank. Only after these checks does
        /// the base condition decide.
        /// </summary>
        public override bool CanTest
        {
            get
            {
                if (IsUrlIsDefault(ServiceRoot) != ValidationResult.Success)
                    return false;
                if ((string.IsNullOrWhiteSpace(UserName) || string.IsNullOrWhiteSpace(Password)) && !UsedAPIKey)
                    return false;
                if (UsedAPIKey && string.IsNullOrWhiteSpace(APIKey))
                    return false;
                
                return base.CanTest;
            }
        }
        /// <summary>
        /// Unlike the Jira view model, this parses the URL exactly as typed, with no normalisation,
        /// and sets no OAuth tokens.
        /// </summary>
        public override async Task Test()
        {
            _logger.TraceCall("Test");
            
            using (BusyWatcher.GetTicket())
            {
                try
                {
                    Notificator.Clear();
                    // Redmine failures reuse the UnableToConnectJiraToken slot, so this clears a
                    // notice left by an earlier failed attempt.
                    Notificator.ClearSpecial(SpecialNotify.UnableToConnectJiraToken);
                    Error = null;
                    // Password and ApiKey are both copied whatever the mode, UseApiKey carries the
                    // chosen mode, and Windows credentials are always turned off.
                    var clientSettings = _settingsProvider.LoadSettings<ClientSettings>("Test")
                                                                    .Set(x =>
                                                                             {
                                                                                 x.EasyProjectsRoot = new Uri(ServiceRoot);
                                                                                 x.UserName = UserName;
                                                                                 x.Password = Password;
                                                                                 x.ApiKey = APIKey;
                                                                                 x.UseApiKey = UsedAPIKey;
                                                                                 x.UseWindowsCredential = false;
                                                                                 x.Service = ConnectTo;
                                                                             });
                    using (var scope = _context.BeginLifetimeScope(c => { c.RegisterInstance(clientSettings); }))
                    {
                        // The resolved service is a task that produces the connection, so it is
                        // awaited before Connect.
                        var connection = await scope.Resolve<Task<IConnection>>();
                        await connection.Connect();

                        IsSuccessfull = true;

                        EvtalixApplication.Telemetry.TrackEvent(TelemetryEvent.SettingServiceAdded);
                        EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.LicenseAdd);
                    }
                }
                catch (UriFormatException ex)
                {
                    // Only an unparsable URI escapes Test, wrapped with the original as its inner
                    // exception. An exception thrown inside a catch is not caught by the sibling
                    // handlers, so it leaves the method.
                    throw new Exception("Redmine URL is incorrect", ex);
                }
                catch (UnauthorizedException ex)
                {
                    Notificator.AddSpecialMessage("Can't connect to the Redmine application. Please check your user credentials, enable REST API in administration area of the Redmine and try again.", SpecialNotify.UnableToConnectJiraToken);
                    IsSuccessfull = false;
                    Error = ex.Message;
                }
                catch (Exception ex) when (ex is ServiceNotFoundException || ex is EntityNotFoundException)
                {
                    // A missing service or entity is reported as a wrong URL, separately from the
                    // credential message above.
                    Notificator.AddSpecialMessage("Can't connect to the Redmine application. Please check Redmine Url and try again.", SpecialNotify.UnableToConnectJiraToken);
                    IsSuccessfull = false;
                    Error = ex.Message;
                }
                catch (Exception ex)
                {
                    IsSuccessfull = false;
                    Error = ex.Message;
                    Notificator.AddException(ex);
                }
            }
        }
        /// <summary>
        /// Rejects a blank URL or one that starts with the product default, ignoring case. CanTest
        /// calls this directly as well as through the validation attribute.
        /// </summary>
        public static ValidationResult IsUrlIsDefault(string url)
        {
            if (string.IsNullOrWhiteSpace(url)
                || url.StartsWith(ProductInfo.Current.DefaultServiceUrl, StringComparison.InvariantCultureIgnoreCase))
            {
                return new ValidationResult("Url is required");
            }
            return ValidationResult.Success;
        }

        #region INotifyPanel
        /// <summary>
        /// Forwards to the base NotificationsViewModel.
        /// </summary>
        NotificationsViewModel INotifyPanel.NotificationsViewModel
        {
            get { return NotificationsViewModel; }
            set { NotificationsViewModel = value; }
        }
        #endregion
    }
}
