/*
 * Implements the OIDC client's IBrowser by showing a WPF window that hosts a WebView2 control.
 * InvokeAsync navigates to the start URL and inspects each finished navigation: a logout URL
 * closes the window, and a URL that carries a code parameter completes the call with that code as
 * a successful result. Closing the window before a code arrives completes the call with a Timeout
 * result, so the returned task finishes once the window closes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using Microsoft.Web.WebView2.Core;

namespace Evtalix.Services.Ui
{
    public class WebViewBrowser : IBrowser
    {
        private readonly Func<Window> _windowFactory;

        public WebViewBrowser(Func<Window> windowFactory)
        {
            _windowFactory = windowFactory;
        }

        /// <summary>
        /// Builds the default factory, and each call to it creates a new window with the given
        /// title and size.
        /// </summary>
        public WebViewBrowser(string title = "Authenticating...", int width = 1024, int height = 768) : this(
            () =>
                new Window
                {
                    Name = "WebAuthentication",
                    Title = title,
                    Width = width,
                    Height = height
                })
        {}

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            var tcs = new TaskCompletionSource<BrowserResult>();
            var window = _windowFactory();
            var webView = new Microsoft.Web.WebView2.Wpf.WebView2();
            // The profile folder under LocalApplicationData keeps cookies between sign-ins. The
            // await returns to the calling thread, where the window and control are made and
            // used.
            var environment = await CoreWebView2Environment.CreateAsync(null, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +"\\Evtalix\\ZalteRex Addin", new CoreWebView2EnvironmentOptions() { AllowSingleSignOnUsingOSPrimaryAccount = true}).ConfigureAwait(true);

            webView.NavigationCompleted += (sender, e) =>
            {
                var url = webView.Source.ToString();

                if (url.Contains("#logout") || url.Contains("logoutsession"))
                {
                    window.Close();
                    return;
                }

                if (!url.Contains("&code") && !url.Contains("?code")) return;

                var queryData = url.Replace("?", "").Split('=');

                string code = null;
                for (int i = 0; i < queryData.Length; i++)
                {
                    if (queryData[i].Contains("code"))
                    {
                        code = queryData[i + 1];
                        break;
                    }
                }

                // Only the first code found completes the task. The close that follows fires
                // Closing, which finds the task already done and keeps the success.
                if (!tcs.Task.IsCompleted && code != null)
                {
                    tcs.SetResult(new BrowserResult
                    {
                        Response = code,
                        ResultType = BrowserResultType.Success
                    });
                    window.Close();
                }
            };

            window.Closing += (sender, e) =>
            {
                // The control is disposed on every close. A close before any code has arrived,
                // such as after a logout page, yields the Timeout result.
                webView.Dispose();
                if (!tcs.Task.IsCompleted)
                {
                    tcs.SetResult(new BrowserResult
                        { ResultType = BrowserResultType.Timeout, Error = "The authorization token was received incorrectly." });
                }
            };

            window.Content = webView;
            window.Show();

            // The core is created in the profile environment after the window is shown, and
            // Navigate can be called only after that.
            await webView.EnsureCoreWebView2Async(environment);
            webView.CoreWebView2.Navigate(options.StartUrl);

            return await tcs.Task;
        }
    }
}
