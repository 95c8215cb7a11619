/*
 * Defines an event carrying a ProcessFropData callback that takes DropOnTaskData. That data holds
 * a list of attachment strings and named in-memory streams. When IsMail is set, it also holds the
 * mail's subject, plain and HTML bodies, sender name, sender address and received time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Evtalix.Framework.Events;

namespace Evtalix.Services.Ui.Events
{
    public class DragAndDropFileEvent : EventBase
    {
        public Action<DropOnTaskData> ProcessFropData { get; set; }
    }

    public class DropOnTaskData
    {
        public List<string> FileAttachments { get; private set; } = new List<string>();

        public Dictionary<string, MemoryStream> StreamAttachments { get; private set; } = new Dictionary<string, MemoryStream>();

        public bool IsMail { get; set; }

        public string MailSubject { get; set; }

        public string MailBody { get; set; }

        public string MailHtmlBody { get; set; }

        public string MailSenderName { get; set; }

        public string MailSenderEmailAddress { get; set; }

        /// <summary>
        /// Stays at default(DateTime), which is DateTime.MinValue, unless it is assigned.
        /// </summary>
        public DateTime MailReceivedTime { get; set; }
    }
}
