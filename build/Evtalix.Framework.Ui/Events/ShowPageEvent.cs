using Evtalix.Framework.Core;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui.Events
{
    /// <summary>
    /// Opens one of the product's pages (Link) in the browser, as the ribbon's knowledge base
    /// button asks.
    /// </summary>
    public class ShowPageEvent : StartableUiEventBase<ShowPageEvent>
    {
        public ProductLinks Link { get; set; }

        public override void Handle(ShowPageEvent message)
        {
            IoC.Get<IWebBrowserService>().Open(message.Link);
        }
    }
}
