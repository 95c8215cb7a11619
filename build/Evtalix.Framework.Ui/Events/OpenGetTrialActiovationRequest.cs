/*
 * Startable event handler that opens the trial request page for the current product in the default
 * browser.
 */
using Evtalix.Framework.Core;
using Evtalix.Framework.Events;
using Evtalix.Framework.Licensing;
using Caliburn.Micro;
using System;

namespace Evtalix.Framework.Ui.Events
{
    public class OpenGetTrialActiovationRequest : StartableEventBase<OpenGetTrialActiovationRequest>
    {
        public override void Handle(OpenGetTrialActiovationRequest message)
        {
            var browserService = IoC.Get<IWebBrowserService>();
            // The product flags are checked in order and the first one set wins; if neither flag
            // is set, the handler does nothing.
            if (ProductInfo.Current.IsEp)
            {
                browserService.OpenUrlInDefaultBrowser(new Uri("https://landing.product-vendor.example/easyprojects-outlook-trial-request"));
                return;
            }

            if (ProductInfo.Current.IsRedmine)
            {
                browserService.OpenUrlInDefaultBrowser(new Uri("https://landing.product-vendor.example/redmine-outlook-trial-request"));
                return;
            }
        }
    }
}
