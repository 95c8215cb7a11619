/*
 * Extends Activity with lists of watchers, messages, journal items and attachments, using aliases
 * so User and Attachment mean the Evtalix.Model types rather than the Redmine.Net.Api.Types ones.
 */
using System.Collections.Generic;
using Evtalix.Model;
using Evtalix.Model.Base;
using Evtalix.Services;
using Redmine.Net.Api.Types;
using Attachment = Evtalix.Model.Attachment;
using Project = Evtalix.Model.Project;
using User = Evtalix.Model.User;

namespace Evtalix.Redmine.Services
{
    public class RedmineActivity : Activity
    {
        public IList<User> Watchers { get; set; }
        public IList<Message> Messages { get; set; }
        public IList<JournalItem> Journals { get; set; }
        public IList<Attachment> Attachments { get; set; }
    }
}
