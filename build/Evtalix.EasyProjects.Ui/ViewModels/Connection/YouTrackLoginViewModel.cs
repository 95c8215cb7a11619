/*
 * Drives the YouTrack login screen, using a user name and password. It keeps its own backing field
 * for the service root. Test resolves IConnection in a child Autofac scope registered with
 * ClientSettings built from the form and reports the result through IsSuccessfull, Error and the
 * Notificator.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Autofac;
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
    public class YouTrackLoginViewModel : ConnectionViewModelBase, INotifyPanel
    {
        private readonly ISettingsProvider _settingsProvider;
        private readonly ILifetimeScope _context;
        private string _serviceRoot;

        /// <summary>
        /// The ordinal comparison means a change of letter case alone still raises PropertyChanged.
        /// A null value is stored as an empty string, but because the comparison runs first,
        /// assigning null while the field is already empty still raises the event.
        /// </summary>
        [DataType(DataType.Url)]
        [Required(ErrorMessage = "YouTrack URL is required")]
        [CustomValidation(typeof(YouTrackLoginViewModel), "IsUrlIsDefault")]
        public override string ServiceRoot
        {
            get => _serviceRoot;
            set
            {
                if (string.Equals(_serviceRoot, value, StringComparison.Ordinal))
                    return;
                _serviceRoot = value ?? string.Empty;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ServiceRoot)));
            }
        }

        public YouTrackLoginViewModel()
            : base(true)
        {
        }
        /// <summary>
        /// ConnectTo is fixed to YouTrack, which Test writes into the settings.
        /// </summary>
        public YouTrackLoginViewModel(ISettingsProvider settingsProvider, ILifetimeScope context, IWebBrowserService webBrowserService) : base(webBrowserService, settingsProvider)
        {
            _settingsProvider = settingsProvider;
            _context = context;
            DisplayName = "YouTrack";
            ConnectTo = ConnectTo.YouTrack;
        }

        /// <summary>
        /// Unlike the other connection views, this clears only the general notifications and
        /// resolves IConnection directly rather than as a task.
        /// </summary>
        public override async Task Test()
        {
            _logger.Debug("Test connection.");
            
            using (BusyWatcher.GetTicket())
            {
                try
                {
                    Notificator.Clear();
                    Error = null;
                    var clientSettings = _settingsProvider.LoadSettings<ClientSettings>("Test")
                                                                    .Set(x =>
                                                                             {
                                                                                 // An empty or relative root makes the Uri
                                                                                 // constructor throw UriFormatException, which
                                                                                 // escapes Test. A root that was never assigned is
                                                                                 // still null, and the resulting
                                                                                 // ArgumentNullException is reported by the general
                                                                                 // catch instead.
                                                                                 x.EasyProjectsRoot = new Uri(ServiceRoot);
                                                                                 x.UserName = UserName;
                                                                                 x.Password = Password;
                                                                                 x.UseWindowsCredential = false;
                                                                                 x.Service = ConnectTo;
                                                                             });
                    using (var scope = _context.BeginLifetimeScope(c => { c.RegisterInstance(clientSettings); }))
                    {
                        var connection = scope.Resolve<IConnection>();
                        await connection.Connect();

                        IsSuccessfull = true;
                    }
                }
                catch (UriFormatException ex)
                {
                    // Rethrown with the original as its inner exception; the sibling handlers do
                    // not catch it, so it leaves Test.
                    throw new Exception("YouTrack URL is incorrect", ex);
                }
                catch (UnauthorizedException ex)
                {
                    Notificator.AddSpecialMessage("Can't connect to the YouTrack application. Please check your user credentials, enable REST API in administration area of the YouTrack and try again.", SpecialNotify.UnableToConnectJiraToken);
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
        /// Only an exact, case-insensitive match with the product default counts as default, so the
        /// default URL with an extra path still passes. Blank input fails.
        /// </summary>
        public static ValidationResult IsUrlIsDefault(string url)
        {
            if (string.IsNullOrWhiteSpace(url)
                || string.Equals(url, ProductInfo.Current.DefaultServiceUrl, StringComparison.InvariantCultureIgnoreCase))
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
