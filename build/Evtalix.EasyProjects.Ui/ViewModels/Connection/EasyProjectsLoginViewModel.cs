/*
 * Lets the user enter and check a connection to the project service, either with a user name and
 * password or through an OAuth sign-in in an embedded browser. Test copies the stored client
 * settings, fills the copy with the form values and resolves a connection from a child container
 * scope built on that copy; Login and OAuthLogin call Test and save the form only when
 * IsSuccessfull ends up true. OAuthLogin first gets an authorization code in the browser, then
 * swaps it for tokens through a broker endpoint before testing. AdjustEpUrl normalizes the typed
 * address before every test, and the static validators reject blank, placeholder or relative
 * addresses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using IdentityModel.OidcClient.Browser;
using Evtalix.EasyProjects.Ui.ViewModels.Connection;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Model;
using Evtalix.Resrces;
using Evtalix.Services;
using Evtalix.Services.Exceptions;
using Evtalix.Services.Ui;
using Autofac;
using Newtonsoft.Json;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels.Connection
{
    /// <summary>
    /// Connection settings tab for the project service, shared by the password and SSO sign-in
    /// paths through the inherited credential and token properties.
    /// </summary>
    public class EasyProjectsLoginViewModel : ConnectionViewModelBase, ISettingsTabViewModel, INotifyPanel
    {
        private readonly ISettingsProvider _settingsProvider;
        private readonly ILifetimeScope _context;
        /// <summary>
        /// The browser flow is given this address both in the authorize request and as the end URL
        /// in BrowserOptions, so the two must stay the same.
        /// </summary>
        public static string RedirectUrl = "https://localhost:5001/signin-ep";

        /// <summary>
        /// Two custom validators run on the address: one rejects blank and placeholder values, the
        /// other rejects text that is not an absolute URI.
        /// </summary>
        [DataType(DataType.Url)]
        [Required(ErrorMessage = "Birdview URL is required")]
        [CustomValidation(typeof(EasyProjectsLoginViewModel), nameof(IsUrlIsDefault))]
        [CustomValidation(typeof(EasyProjectsLoginViewModel), nameof(IsUrlIsAbsolute))]
        public override string ServiceRoot { get => base.ServiceRoot; }

        public EasyProjectsLoginViewModel() : base(true)
        {
        }

        public EasyProjectsLoginViewModel(ISettingsProvider settingsProvider, ILifetimeScope context, IWebBrowserService webBrowserService)
            : base(webBrowserService, settingsProvider)
        {
            _settingsProvider = settingsProvider;
            _context = context;

            DisplayName = EpUiResx.SettingsView_LoginViewModel_DisplayName;

            ConnectTo = ConnectTo.EasyProjects;
        }

        /// <summary>
        /// Reconnects automatically when the view is bound, except on first startup: SSO users get
        /// only a Test when CanTest allows it, and others get a full Login (test and then save)
        /// when CanLogin allows it.
        /// </summary>
        protected override async Task OnModelBindAsync()
        {
            await base.OnModelBindAsync();

            if (IsFirstStartup)
            {
                return;
            }

            if (UsedSSO)
            {
                if (this.CanTest)
                {
                    await Test();
                }
            }
            else
            {
                if (CanLogin)
                {
                    await Login();
                }
            }
        }

        /// <summary>
        /// Saves the model only after a successful Test, so a failed check never replaces the
        /// stored settings.
        /// </summary>
        public async Task Login()
        {
            await Test();

            if (IsSuccessfull)
            {
                await SubmitModelAsync();
            }
        }

        /// <summary>
        /// Any failure sets IsSuccessfull to false and puts a message in Error and the notification
        /// panel, except for a malformed address, which throws a new exception.
        /// </summary>
        public override async Task Test()
        {
            _logger.TraceCall("Test");

            using (BusyWatcher.GetTicket())
            {
                try
                {
                    // Earlier messages are cleared first so that only the result of this attempt
                    // is shown.
                    Notificator.Clear();
                    Notificator.ClearSpecial(SpecialNotify.ConnectionWarn);
                    Error = null;

                    // The address is normalized before use, and the bound property is updated, so
                    // the user sees the corrected form.
                    ServiceRoot = AdjustEpUrl(ServiceRoot);

                    // A JSON round trip gives a deep copy, so filling in form values does not
                    // change the object that LoadSettings returned.
                    var tempSettings = JsonConvert.DeserializeObject<ClientSettings>(JsonConvert.SerializeObject(_settingsProvider.LoadSettings<ClientSettings>("Test")));
                    tempSettings.EasyProjectsRoot = new Uri(ServiceRoot);

                    tempSettings.UserName = UserName;
                    tempSettings.Password = Password;
                    tempSettings.RefreshToken = RefreshToken;
                    tempSettings.AccessToken = AccessToken;
                    tempSettings.UseSSO = UsedSSO;
                    tempSettings.UseWindowsCredential = IsUseWindowsCredential;
                    tempSettings.Service = ConnectTo;

                    // Registering the copy in a child scope makes the resolved connection use
                    // these values rather than the stored ones, and the scope and everything it
                    // resolved is disposed after the test.
                    using (var scope = _context.BeginLifetimeScope(b => b.RegisterInstance(tempSettings)))
                    {
                        IConnection connection = await scope.Resolve<Task<IConnection>>();

                        await connection.Connect();

                        IsSuccessfull = true;
                        // The e-mail address of the connected user is shown as confirmation of
                        // which account signed in.
                        SSOAuthMessage = connection.AccountInfo.CurrentUser.EMail;

                        EvtalixApplication.Telemetry.TrackEvent(TelemetryEvent.SuccessfullyConnectedToBirdview);
                        EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.LogonButton);
                    }
                }
                catch (UriFormatException)
                {
                    throw new Exception("Birdview Url is incorrect");
                }
                catch (WebException wex)
                {
                    // Only ConnectFailure is reported as a wrong address; other web errors are
                    // shown as they are, and IsSuccessfull is cleared in either case.
                    IsSuccessfull = false;
                    if (wex.Status == WebExceptionStatus.ConnectFailure)
                    {
                        Notificator.AddSpecialMessage("The Birdview Url is incorrect.", SpecialNotify.ConnectionWarn);
                        Error = wex.Message;
                    }
                    else
                    {
                        Notificator.AddException(wex);
                    }
                }
                catch (UnauthorizedException unex)
                {
                    Notificator.AddSpecialMessage("Can't connect to the Birdview application. Please check your user credentials and try again.",
                        SpecialNotify.ConnectionWarn);

                    IsSuccessfull = false;
                    Error = unex.Message;
                }
                catch (Exception ex) when (ex is ServiceNotFoundException || ex is EntityNotFoundException)
                {
                    Notificator.AddSpecialMessage("Can't connect to the Birdview application. Please check your Birdview Url and try again.",
                        SpecialNotify.ConnectionWarn);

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
        /// Sign-in steps: clear old tokens, get an authorization code from the browser, swap it for
        /// tokens, then test and save. If the user closes the browser the method returns quietly
        /// with UsedSSO false and empty tokens; any other failure is turned into Error and a
        /// notification.
        /// </summary>
        public async Task OAuthLogin()
        {
            UsedSSO = false;

            AccessToken = "";
            RefreshToken = "";

            try
            {
                BrowserResult result = await GetAuthCode();
                if (result.ResultType == BrowserResultType.UserCancel)
                {
                    _logger.Info("failed to get authorization code. UserCancel.");
                    return;
                }

                if (result.ResultType != BrowserResultType.Success)
                {
                    _logger.Error("failed to get authorization code. Error: " + result.Error);
                    throw new Exception(result.Error);
                }

                // The broker answer carries the HTTP status code copied in by GetOAuthTokens, so a
                // non-OK status is treated as failure even when the body parsed.
                MicroserviceTokenResponse tokenResult = await GetOAuthTokens(result.Response);
                if (tokenResult.statusCode != HttpStatusCode.OK)
                {
                    throw new Exception(tokenResult.error ?? "Token response is null");
                }

                UsedSSO = true;
                // Only the refresh token is kept; AccessToken stays empty, as set earlier in this
                // method.
                RefreshToken = tokenResult.refreshToken;

                await Test();

                if (IsSuccessfull)
                {
                    await SubmitModelAsync();
                }
            }
            catch (Exception ex)
            {
                IsSuccessfull = false;
                Error = "Can't connect to the Birdview application. Error: " + ex.Message + ".";
                Notificator.AddException(ex);
            }
        }

        /// <summary>
        /// Opens the service logout page in the embedded browser and wipes the stored credentials.
        /// The returned task finishes when the browser window closes, but the data wipe and the
        /// reset of IsSuccessfull happen right away, before that.
        /// </summary>
        public Task<BrowserResult> OauthLogout()
        {
            Task<BrowserResult> browserResult = null;

            // The browser window must be created on the UI dispatcher thread, and Invoke runs
            // synchronously, so browserResult is set before this method returns.
            Application.Current.Dispatcher.Invoke(() => //STA
            {
                BrowserOptions options = new BrowserOptions(LogoutUrl, null);
                WebViewBrowser webViewBrowser = new WebViewBrowser("Authenticating...", 1024, 768);

                browserResult = webViewBrowser.InvokeAsync(options);
            });

            DeletingUserData();
            IsSuccessfull = false;

            return browserResult;
        }

        /// <summary>
        /// Clears every credential and sign-in mode flag in the stored settings and saves them;
        /// other settings, such as the service address, are left as loaded.
        /// </summary>
        public void DeletingUserData()
        {
            var tempSettings = _settingsProvider.LoadSettings<ClientSettings>("DeletingUserData");

            tempSettings.UserName = string.Empty;
            tempSettings.Password = string.Empty;
            tempSettings.RefreshToken = string.Empty;
            tempSettings.AccessToken = string.Empty;
            tempSettings.UseSSO = false;
            tempSettings.UseApiKey = false;
            tempSettings.UseWindowsCredential = false;

            _settingsProvider.SaveSettings(tempSettings, "DeletingUserData");
        }

        public static string AdjustEpUrl(string url)
        {
            if (url.IndexOf('?') != -1)
            {
                url = url.Remove(url.IndexOf('?'));
            }

            if (url.StartsWith("https://go.easyprojects.net", StringComparison.InvariantCultureIgnoreCase) ||
                url.StartsWith("http://go.easyprojects.net", StringComparison.InvariantCultureIgnoreCase))
            {
                url = url.Replace("go.easyprojects.net", "YourAccountName.go.easyprojects.net");
            }

            if (url.EndsWith("oureasyprojects.net", StringComparison.InvariantCultureIgnoreCase) ||
                url.EndsWith("oureasyprojects.net/", StringComparison.InvariantCultureIgnoreCase))
            {
                url = url.TrimEnd('/') + "/YourAccountName";
            }

            if (url.Contains("go.easyprojects.net"))
            {
                url = Regex.Match(url, @"https?://[\w\.]+\.go.easyprojects.net/*").Value;
            }
            else if (url.Contains("oureasyprojects.net"))
            {
                url = Regex.Match(url, @"https?://[\w\.]+/\w+/*").Value;
            }

            // Splitting on '/' keeps the empty segment after the scheme, so joining the kept
            // segments again gives back the "//".
            var strArray = url.Split('/');
            var result = new List<string>();
            foreach (string part in strArray)
            {
                if (part.EndsWith(".aspx")
                || part.EndsWith(".ashx")
                || part.Equals("ActivityCenter", StringComparison.InvariantCultureIgnoreCase)
                || part.Equals("FormRecords", StringComparison.InvariantCultureIgnoreCase))
                {
                    break;
                }

                result.Add(part);
            }

            url = string.Join("/", result);
            // Exactly one trailing slash is ensured, whether the joined text ended with none or
            // several.
            url = url.TrimEnd('/') + "/";

            return url;
        }

        public string AuthCodeUrl
        {
            get => ServiceRoot + "/oauth2/authorize";
        }

        public string TokenUrl
        {
            get => ServiceRoot + "/oauth2/token";
        }

        public string LogoutUrl
        {
            get => ServiceRoot + "/Common/Logout#logout";
        }

        /// <summary>
        /// Builds the authorize request with the application key, the escaped redirect address and
        /// response_type=code, and shows it in the embedded browser. The returned task completes
        /// when the browser reaches RedirectUrl or is closed.
        /// </summary>
        public Task<BrowserResult> GetAuthCode()
        {
            // This sets the TLS version for the whole process, not only for this request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            Task<BrowserResult> browserResult = null;
            Application.Current.Dispatcher.Invoke(() => //STA
            {
                string authCodeLink = this.AuthCodeUrl + "?client_id=" + ServiceConsts.AppKey + "&redirect_uri=" +
                                      Uri.EscapeDataString(RedirectUrl) + "&response_type=code";

                var options = new BrowserOptions(authCodeLink, RedirectUrl);
                var webViewBrowser = new WebViewBrowser("Authenticating...", 1024, 768);
                browserResult = webViewBrowser.InvokeAsync(options);
            });

            return browserResult;
        }

        /// <summary>
        /// The code is exchanged by a broker service, which is also given the service root. The
        /// body is parsed whatever the status, and the HTTP status is then written into the result
        /// so callers can check it.
        /// </summary>
        public async Task<MicroserviceTokenResponse> GetOAuthTokens(string authCode)
        {
            if (string.IsNullOrEmpty(authCode))
            {
                throw new ArgumentException("Authorization code is null or empty.");
            }

            using (var client = new HttpClient())
            {
                var httpResponse = await client.GetAsync("https://token-broker.example/api/ep_auth/callback?code=" + authCode
                                                         + "&basic_url=" + ServiceRoot);

                MicroserviceTokenResponse tokenResult = JsonConvert.DeserializeObject<MicroserviceTokenResponse>(await httpResponse.Content.ReadAsStringAsync());
                tokenResult.statusCode = httpResponse.StatusCode;

                return tokenResult;
            }
        }

        public async Task OpenRootUrl()
        {
            Process.Start(ServiceRoot);
        }

        /// <summary>
        /// Blank text, the product default URL and the placeholder addresses produced by
        /// AdjustEpUrl all count as not entered, so the user has to give a real account address.
        /// </summary>
        public static ValidationResult IsUrlIsDefault(string url)
        {
            if (string.IsNullOrWhiteSpace(url) ||
                url.StartsWith(ProductInfo.Current.DefaultServiceUrl, StringComparison.InvariantCultureIgnoreCase) ||
                url.StartsWith("http://YourAccountName.go.easyprojects.net", StringComparison.InvariantCultureIgnoreCase) ||
                url.StartsWith("https://YourAccountName.go.easyprojects.net", StringComparison.InvariantCultureIgnoreCase) ||
                url.StartsWith("http://www.oureasyprojects.net/YourAccountName", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ValidationResult("Birdview Url is required");
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// The Uri constructor throws for relative or malformed text, and the catch maps that, like
        /// a failed absolute check, to the same validation message.
        /// </summary>
        public static ValidationResult IsUrlIsAbsolute(string url)
        {
            try
            {
                if (url.IsNullOrEmpty())
                {
                    return new ValidationResult("Birdview Url is incorrect");
                }

                var temp = new Uri(url);

                if (temp.IsAbsoluteUri == false)
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                return new ValidationResult("Birdview Url is incorrect");
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Explicit interface implementation that maps the notification panel contract onto the
        /// inherited NotificationsViewModel.
        /// </summary>
        NotificationsViewModel INotifyPanel.NotificationsViewModel
        {
            get => base.NotificationsViewModel;
            set => base.NotificationsViewModel = value;
        }
    }
}
