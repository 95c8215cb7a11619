/*
 * Drives the Jira login screen, which signs in either with a user name and API key or through an
 * OAuth authorization-code flow in an embedded browser window. Every path ends in Test. Test
 * builds throwaway ClientSettings from the form fields and resolves an IConnection in a child
 * Autofac scope that holds only those settings. It then reports the outcome through IsSuccessfull,
 * Error and the Notificator. Login and OAuthLogin call SubmitModelAsync only after Test succeeds,
 * and OnModelBindAsync repeats the check when the model is bound again, while OauthLogout wipes
 * the stored credentials.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Autofac;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels;
using System.Windows;
using Evtalix.Resrces;
using Evtalix.Services;
using Evtalix.Services.Exceptions;
using IdentityModel.OidcClient.Browser;
using Newtonsoft.Json;
using Evtalix.Model;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Services.Ui;

namespace Evtalix.EasyProjects.Ui.ViewModels.Connection
{
    public class JiraLoginViewModel : ConnectionViewModelBase, INotifyPanel
    {
        private readonly ISettingsProvider _settingsProvider;
        private readonly ILifetimeScope _context;
        
        [DataType(DataType.Url)]
        [Required(ErrorMessage = "Jira URL is required")]
        [CustomValidation(typeof(EasyProjectsLoginViewModel), "IsUrlIsDefault")]
        [CustomValidation(typeof(EasyProjectsLoginViewModel), "IsUrlIsAbsolute")]
        public override string ServiceRoot => base.ServiceRoot;
        /// <summary>
        /// Sent as redirect_uri in the authorization request and also given to the browser as its
        /// end URL. Because it is a public static field, changing it affects every instance.
        /// </summary>
        public static string RedirectUrl = "https://localhost:7000/signin-jira";

        /// <summary>
        /// Passes true to the base constructor and leaves the settings provider and lifetime scope
        /// null, so any method that loads settings or opens a scope fails on an instance built this
        /// way.
        /// </summary>
        public JiraLoginViewModel()
            : base(true)
        {
        }
        /// <summary>
        /// Keeps the settings provider and root scope for Test. It also fixes ConnectTo to Jira,
        /// which Test writes into the settings it tries.
        /// </summary>
        public JiraLoginViewModel(ISettingsProvider settingsProvider, ILifetimeScope context, IWebBrowserService webBrowserService) : base(webBrowserService, settingsProvider)
        {
            _settingsProvider = settingsProvider;
            _context = context;
            DisplayName = EpUiResx.SettingsView_LoginViewModel_DisplayName_Jira;
            ConnectTo = ConnectTo.Jira;
        }
        
        /// <summary>
        /// After the base binding, this reconnects automatically unless this is the first startup.
        /// An SSO session is only re-tested, while a credential login goes through Login, which
        /// also submits on success. The Can* guards stop an incomplete form from starting a call
        /// that would fail.
        /// </summary>
        protected override async Task OnModelBindAsync()
        {
            await base.OnModelBindAsync();
            
            if (IsFirstStartup)
                return;


            if (UsedSSO)
            {
                if (CanTest)
                    await Test();
            }
            else
            {
                if (CanLogin)
                    await Login();
            }
        }

        /// <summary>
        /// Submits the model only if Test left IsSuccessfull true. A failed test has already posted
        /// its notice, so nothing more is reported here.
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
        /// Clears earlier notices first, so only this attempt's outcome is shown. Every handled
        /// failure sets IsSuccessfull false and posts a notice; only a malformed URI escapes to the
        /// caller.
        /// </summary>
        public override async Task Test()
        {
            _logger.TraceCall("Test");
            
            // The busy ticket is held for the whole attempt, including the catch blocks, and is
            // released when the using block ends even if an exception escapes.
            using (BusyWatcher.GetTicket())
            {
                try
                {
                    Notificator.Clear();
                    Notificator.ClearSpecial(SpecialNotify.UnableToConnectJiraToken);
                    Error = null;
                    // Normalises the typed URL and writes it back before parsing, so the form
                    // shows the trimmed root. A null root makes AdjustEpUrl throw, and the general
                    // catch below handles that.
                    ServiceRoot = AdjustEpUrl(ServiceRoot);
                    // Starts from the saved settings and overwrites each connection field with
                    // what is on screen, including the OAuth tokens and expiry. The test therefore
                    // uses the form's values rather than the last stored ones.
                    var clientSettings = _settingsProvider.LoadSettings<ClientSettings>("Test")
                                                                    .Set(x =>
                                                                             {
                                                                                 x.EasyProjectsRoot = new Uri(ServiceRoot);
                                                                                 x.UserName = UserName;
                                                                                 x.ApiKey = APIKey;
                                                                                 x.RefreshToken = RefreshToken;
                                                                                 x.AccessToken = AccessToken;
                                                                                 x.UseSSO = UsedSSO;
                                                                                 x.UseWindowsCredential = IsUseWindowsCredential;
                                                                                 x.Service = ConnectTo;
                                                                                 x.ExpireDate = ExpireDate;
                                                                             });
                    // The child scope registers these settings as an instance, so components
                    // resolved inside it receive them. Disposing the scope releases the connection
                    // and whatever it resolved.
                    using (var scope = _context.BeginLifetimeScope(c => { c.RegisterInstance(clientSettings); }))
                    {
                        // The container hands back a task that produces the connection, so that
                        // task is awaited before Connect is called.
                        var connection = await scope.Resolve<Task<IConnection>>();
                        await connection.Connect();

                        // Reached only when Connect returned without throwing.
                        IsSuccessfull = true;

                        // Shows the connected account's e-mail as the sign-in message.
                        SSOAuthMessage = connection.AccountInfo.CurrentUser.EMail;
                        
                        EvtalixApplication.Telemetry.TrackEvent(TelemetryEvent.SettingServiceAdded);
                        EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.LicenseAdd);
                    }
                }
                catch (UriFormatException)
                {
                    // A URI that cannot be parsed is not turned into a notice. It propagates out
                    // of Test, and out of Login or OnModelBindAsync, to their callers; OAuthLogin
                    // catches it in its own handler.
                    throw new Exception("Jira Url is incorrect");
                }
                catch (WebException ex)
                {
                    IsSuccessfull = false;
                    // A refused or unreachable host gets a URL-specific notice. Other web errors
                    // are shown as raw exceptions and leave Error at the null set above.
                    if (ex.Status == WebExceptionStatus.ConnectFailure)
                    {
                        Notificator.AddSpecialMessage("The Jira Url is incorrect.", SpecialNotify.UnableToConnectJiraToken);
                        Error = ex.Message;
                    }
                    else
                        Notificator.AddException(ex);
                }
                catch (UnauthorizedException ex)
                {
                    Notificator.AddSpecialMessage("Can't connect to the Jira application. Please check your user credentials and try again.", SpecialNotify.UnableToConnectJiraToken);
                    IsSuccessfull = false;
                    Error = ex.Message;
                }
                catch (Exception ex) when (ex is ServiceNotFoundException || ex is EntityNotFoundException)
                {
                    // ServiceNotFoundException and EntityNotFoundException are both reported as a
                    // wrong URL rather than as wrong credentials.
                    Notificator.AddSpecialMessage("Can't connect to the Jira application. Please check your Jira Url and try again.", SpecialNotify.UnableToConnectJiraToken);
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
        /// Clears any previous SSO state first, so a cancelled or failed attempt leaves no tokens
        /// behind. The sequence is browser sign-in, token exchange through GetOAuthTokens, storing
        /// the tokens, and then the same test-and-submit step as Login.
        /// </summary>
        public async Task OAuthLogin()
        {
            UsedSSO = false;
            AccessToken = "";
            RefreshToken = "";

            try
            {
                var result = await GetAuthCode();

                switch (result.ResultType)
                {
                    // Closing the window is logged and ends the attempt quietly, with no error
                    // shown.
                    case BrowserResultType.UserCancel:
                        _logger.Info("failed to get authorization code. UserCancel.");
                        return;
                        
                    case BrowserResultType.Success:
                        break;
                        
                    // Any other browser outcome becomes an exception so that the catch below
                    // reports it.
                    default:
                        _logger.Error("failed to get authorization code. Error: " + result.Error);
                        throw new Exception(result.Error);
                }

                // The whole browser response is passed on, and GetOAuthTokens places it in the
                // code parameter of its request.
                var tokenResponse = await GetOAuthTokens(result.Response);

                // This status comes from the HTTP response, not from the JSON body, because
                // GetOAuthTokens overwrites it.
                if (tokenResponse.statusCode != HttpStatusCode.OK)
                    throw new Exception(tokenResponse.error ?? "Token response is null");
                

                UsedSSO = true;
                AccessToken = tokenResponse.accessToken;
                RefreshToken = tokenResponse.refreshToken;
                // expireDate is read as a lifetime in seconds from now, so a value of 3600 gives
                // an expiry one hour ahead on the local clock. A non-numeric value makes
                // double.Parse throw, and the catch reports it.
                ExpireDate = DateTime.Now.AddSeconds(double.Parse(tokenResponse.expireDate));

                // Test copies these tokens into the settings it tries, so they must be assigned
                // before this call.
                await Test();

                if (IsSuccessfull)
                {
                    await SubmitModelAsync();
                }
            }
            catch (Exception ex)
            {
                // Also handles the plain exceptions thrown above and the one Test rethrows for a
                // bad URI.
                IsSuccessfull = false;
                Error = $"Can't connect to the Jira application. Error: {ex.Message}.";
                Notificator.AddException(ex);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the lambda synchronously on the UI thread, so browserResult is
        /// assigned before execution continues. Stored credentials are wiped and IsSuccessfull
        /// cleared without waiting for the window, and the caller receives the browser task while
        /// it is still running.
        /// </summary>
        public Task<BrowserResult> OauthLogout()
        {
            Task<BrowserResult> browserResult = null;

            Application.Current.Dispatcher.Invoke(() =>
            {
                var browser = new WebViewBrowser("Authenticating...", 1024, 768);
                var options = new BrowserOptions(LogoutUrl, null);

                browserResult = browser.InvokeAsync(options);
            }); 
            
            DeletingUserData();
            
            IsSuccessfull = false;

            return browserResult;
        }

        /// <summary>
        /// Loads the stored settings, blanks every credential and token field, turns off every
        /// authentication mode and saves the result. Fields not listed here, such as the service
        /// root, stay as loaded.
        /// </summary>
        public void DeletingUserData()
        {
            var clientSettings = _settingsProvider.LoadSettings<ClientSettings>("DeletingUserData");
            clientSettings.UserName = string.Empty;
            clientSettings.Password = string.Empty;
            clientSettings.ApiKey = string.Empty;
            clientSettings.RefreshToken = string.Empty;
            clientSettings.AccessToken = string.Empty;
            clientSettings.ExpireDate = null;
            clientSettings.UseSSO = false;
            clientSettings.UseApiKey = false;
            clientSettings.UseWindowsCredential = false;

            _settingsProvider.SaveSettings(clientSettings, "DeletingUserData");
        }

        public static string AdjustEpUrl(string url)
        {
            if (url.IndexOf('?') != -1)
            {
                url = url.Remove(url.IndexOf('?'));
            }

            if (url.StartsWith("https://go.easyprojects.net", StringComparison.InvariantCultureIgnoreCase)
                || url.StartsWith("http://go.easyprojects.net", StringComparison.InvariantCultureIgnoreCase))
            {
                // IsUrlIsDefault rejects this placeholder and the one added in the next step, so a
                // bare hosted address fails validation until the real account name is typed.
                url = url.Replace("go.easyprojects.net", "YourAccountName.go.easyprojects.net");
            }

            if (url.EndsWith("oureasyprojects.net", StringComparison.InvariantCultureIgnoreCase)
                || url.EndsWith("oureasyprojects.net/", StringComparison.InvariantCultureIgnoreCase))
            {
                url = url.TrimEnd('/') + "/YourAccountName";
            }

            if (url.Contains("go.easyprojects.net"))
            {
                // Keeps only the scheme, host and trailing slashes of the hosted form, dropping
                // any path.
                url = Regex.Match(url, "https?://[\\w\\.]+\\.go.easyprojects.net/*").Value;
            }
            else if (url.Contains("oureasyprojects.net"))
            {
                // Keeps the scheme, host and first path segment, which is the account name in this
                // form.
                url = Regex.Match(url, "https?://[\\w\\.]+/\\w+/*").Value;
            }

            var parts = new List<string>();

            // Splitting on '/' yields the scheme, an empty segment and the host first, so joining
            // the kept parts again restores the double slash.
            foreach (var part in url.Split('/'))
            {
                if (part.EndsWith(".aspx")
                    || part.EndsWith(".ashx")
                    || part.Equals("ActivityCenter", StringComparison.InvariantCultureIgnoreCase)
                    || part.Equals("FormRecords", StringComparison.InvariantCultureIgnoreCase))
                {
                    break;
                }

                parts.Add(part);
            }

            url = string.Join("/", parts);

            // Ensures exactly one trailing slash, whether the input had none or several.
            url = url.TrimEnd('/') + "/";

            return url;
        }

        #region OAuth OpenId

        public string AuthCodeUrl
        {
            get => "https://auth.atlassian.com/authorize";
        }

        public string TokenUrl
        {
            get => "https://auth.atlassian.com/oauth/token";
        }

        public string LogoutUrl
        {
            get => ServiceRoot + "/Common/Logout#logout";
        }

        /// <summary>
        /// The browser is created inside a synchronous Dispatcher.Invoke, as in OauthLogout, so the
        /// task exists before it is returned.
        /// </summary>
        public Task<BrowserResult> GetAuthCode()
        {
            // Lets the operating system choose the TLS version. This setting is process-wide and
            // applies to later ServicePointManager connections as well.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

            // per-request state value for validation of the authorization
            string uniqueState = CreateState();

            // offline_access is the scope that yields a refresh token; the others grant read and
            // write access to work items and read access to users. prompt=consent asks for the
            // consent screen on every sign-in.
            var startUrl = $"{AuthCodeUrl}?client_id={JiraServiceConst.AppKey}&redirect_uri={Uri.EscapeDataString(RedirectUrl)}" +
                           $"&response_type=code&scope=offline_access%20read%3Ajira-work%20read%3Ajira-user%20write%3Ajira-work&state={uniqueState}&prompt=consent";

            Task<BrowserResult> browserResult = null;

            Application.Current.Dispatcher.Invoke(() =>
            {
                var browser = new WebViewBrowser("Authenticating...", 1024, 768);
                var options = new BrowserOptions(startUrl, RedirectUrl);

                browserResult = browser.InvokeAsync(options);
            }); 

            return browserResult;
        }

        /// <summary>
        /// Fills 32 bytes from a cryptographic generator and formats them as hex without dashes,
        /// giving a 64-character string.
        /// </summary>
        private static string CreateState()
        {
            var bytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        /// <summary>
        /// Rejects an empty argument with ArgumentException before any request is made. A
        /// non-success response is not thrown; its body is parsed, and statusCode is set from the
        /// HTTP status so the caller can check it.
        /// </summary>
        public async Task<MicroserviceTokenResponse> GetOAuthTokens(string authCode)
        {
            if (string.IsNullOrEmpty(authCode))
            {
                throw new ArgumentException("Authorization code is null or empty.");
            }

            var baseAddress = $"https://tokens.example/api/jira_auth/callback?code={authCode}";

            using (var client = new HttpClient())
            {
                var httpResponse = await client.GetAsync(baseAddress);

                var tokenResponse = JsonConvert.DeserializeObject<MicroserviceTokenResponse>(await httpResponse.Content.ReadAsStringAsync());
                tokenResponse.statusCode = httpResponse.StatusCode;

                return tokenResponse;
            }
        }
        #endregion

        public async Task OpenRootUrl()
        {
            // Process.Start on a URL string asks the shell to open it, normally in the default
            // browser. This method has no await, so it completes synchronously.
            Process.Start(ServiceRoot);
        }


        /// <summary>
        /// Rejects a blank URL, anything starting with the product default, and the placeholder
        /// forms produced by AdjustEpUrl, so a real account must be entered. All comparisons are
        /// case-insensitive prefix matches.
        /// </summary>
        public static ValidationResult IsUrlIsDefault(string url)
        {
            if (string.IsNullOrWhiteSpace(url)
                || url.StartsWith(ProductInfo.Current.DefaultServiceUrl, StringComparison.InvariantCultureIgnoreCase)
                || url.StartsWith("http://YourAccountName.go.easyprojects.net", StringComparison.InvariantCultureIgnoreCase)
                || url.StartsWith("https://YourAccountName.go.easyprojects.net", StringComparison.InvariantCultureIgnoreCase)
                || url.StartsWith("http://www.oureasyprojects.net/YourAccountName", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ValidationResult("Jira Url is required");
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// A relative string such as app/page makes the Uri constructor throw, and that error is
        /// caught here. Both that case and a parsed but non-absolute URI return the same message.
        /// </summary>
        public static ValidationResult IsUrlIsAbsolute(string url)
        {
            try
            {
                if (url.IsNullOrEmpty())
                    return new ValidationResult("Jira Url is incorrect");

                var uri = new Uri(url);
                if (!uri.IsAbsoluteUri)
                    throw new Exception();
            }
            catch (Exception)
            {
                return new ValidationResult("Jira Url is incorrect");
            }

            return ValidationResult.Success;
        }

        #region INotifyPanel
        /// <summary>
        /// Forwards to the base NotificationsViewModel, so the panel and this view model share one
        /// notifications instance.
        /// </summary>
        NotificationsViewModel INotifyPanel.NotificationsViewModel
        {
            get => NotificationsViewModel;
            set => NotificationsViewModel = value;
        }
        #endregion
    }
}
