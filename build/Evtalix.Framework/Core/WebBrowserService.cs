/*
 * Turns product links into absolute addresses through IProductInfo.Links and hands them, or file
 * paths, to Process.Start.
 */
using System;
using System.Diagnostics;
using Evtalix.Framework.Licensing;

namespace Evtalix.Framework.Core
{
    /// <summary>
    /// Opens pages and files with the program the system associates with them.
    /// </summary>
    public class WebBrowserService : IWebBrowserService
    {
        private readonly IProductInfo _info;

        public WebBrowserService(IProductInfo info)
        {
            _info = info;
        }

        public void Open(ProductLinks link)
        {
            OpenUrlInDefaultBrowser(new Uri(_info.Links[link]));
        }

        /// <summary>
        /// The interface member is explicit so that the public name can be a static method callable
        /// without an instance; calls through the interface forward to it.
        /// </summary>
        void IWebBrowserService.OpenUrlInDefaultBrowser(Uri uri)
        {
            OpenUrlInDefaultBrowser(uri);
        }

        public static void OpenUrlInDefaultBrowser(Uri uri)
        {
            // AbsoluteUri passes the full, escaped address.
            Process.Start(uri.AbsoluteUri);
        }

        public static void OpenTextFile(string path)
        {
            Process.Start(path);
        }
    }
}
