using System;

namespace Evtalix.Framework.Core
{
    /// <summary>
    /// Opens web pages in the user's default browser: a product link or any address.
    /// </summary>
    public interface IWebBrowserService
    {
        void Open(ProductLinks link);

        void OpenUrlInDefaultBrowser(Uri uri);
    }

    public static class WebBrowserServiceExtensions
    {
        /// <summary>
        /// Opens the product's help page.
        /// </summary>
        public static void OpenProductHelpPage(this IWebBrowserService service)
        {
            service.Open(ProductLinks.ProductHelpLink);
        }
    }
}
