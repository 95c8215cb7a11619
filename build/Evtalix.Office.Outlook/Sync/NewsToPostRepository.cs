/*
 * Turns each imported News entry into a post item in the Outlook inbox carrying the product's post
 * message class. It has the same shape as the message repository: CreateItems makes one item, and
 * Map sets the subject from the title, builds an HTML body from the summary, description and
 * footer, posts the item and marks it unread. Map sets no importance and no task fields, and
 * assigns no Id on the adapter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Evtalix.Framework.Licensing;
using Evtalix.Model;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Office.Outlook.Properties;
using Evtalix.Office.Outlook.Repositories;
using NLog;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Sync
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    public class NewsToPostRepository : OutlookWriteOnlyRepositoryBase<News, PostAdapter>
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly IProductInfo _info;

        public NewsToPostRepository(OutlookConnection outlookConnection, IProductInfo info
        ) : base(outlookConnection)
        {
            _info = info;
            Logger.Trace("Initialized.");
        }

        protected override PostAdapter CreateAdapter(object item)
        {
            // Uses the same PostMessageClass property as MessagesToPostRepository, so posts
            // created by either repository pass this filter.
            if (!(item is Outlook.PostItem task)
             || task.MessageClass != _info.PostMessageClass)
                return null;

            return new PostAdapter(task);
        }

        protected override Task<List<object>> CreateItems(News entity)
        {
            InboxFolder inbox = _outlookConnection.Store.RootFolder.Inbox;
            Outlook.PostItem item = _outlookConnection.Store.CreateItem<Outlook.PostItem>(inbox, _info.PostMessageClass);
            return Task.FromResult(new object[] { item }.ToList());
        }

        protected override void Map(News message, PostAdapter adapter)
        {
            Outlook.PostItem postItem = adapter.PostItem;

            postItem.Subject = message.Title;
            StringBuilder body = new StringBuilder();
            // The summary comes first, then a rule, then the description, then a second rule
            // before the footer lines.
            body.AppendFormat("Summary:<br/>");
            body.AppendLine(message.Summary);
            body.AppendFormat("<hr style=\"border: 0 none;height:1px;\" />");
            body.AppendLine(message.Description);
            body.AppendFormat("<br/>");
            body.AppendFormat("<br/>");
            body.AppendFormat("<hr style=\"border: 0 none;height:1px;\" />");

            body.AppendFormat("<small>Project: <strong><a href=\"{0}\">{1}</a></strong></small><br/>",
                WebUtility.HtmlEncode(message.ProjectLink?.ToString()), WebUtility.HtmlEncode(message.ProjectName));
            body.AppendFormat("<small>Posted by <strong>{0}</strong></small><br/>",
                WebUtility.HtmlEncode(message.UserName));
            // The "f" format gives the full date and short time in the current culture.
            body.AppendFormat("<small>Posted on <strong>{0}</strong></small><br/>", message.PostDate.ToString("f"));

            postItem.BodyFormat = Outlook.OlBodyFormat.olFormatHTML;
            postItem.HTMLBody = body.ToString();

            // Only project and author data go on the adapter; news carries no task fields here.
            adapter.ProjectId = message.ProjectId;
            adapter.ProjectName = message.ProjectName;
            adapter.CreatorName = message.UserName;
            adapter.PostDate = message.PostDate;

            postItem.Post();
            postItem.UnRead = true;
        }
    }
}
