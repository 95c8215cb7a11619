/*
 * Holds an Outlook MailItem and its parent folder in ComObjectWrapper holders, and disposes both
 * holders in Dispose. Subject and EntryID are copied once in the constructor. HtmlBody, Body and
 * GetConversation read the live item on each call; they log the mail size when a read fails and
 * return an empty string or null in that case.
 */
using System;
using NLog;
using Evtalix.Office.Outlook.Extensions.ComCleanup;
using Microsoft.Office.Interop.Outlook;
using MAPIFolder = Microsoft.Office.Interop.Outlook.MAPIFolder;

namespace Evtalix.Office.Outlook
{
    public class MailItemWrapper : IDisposable
    {
        private static readonly Logger _logger = LogManager.GetLogger(nameof(MailItemWrapper));
        private readonly ComObjectWrapper<MailItem> _mailItem;
        private readonly ComObjectWrapper<MAPIFolder> _parent;

        /// <summary>
        /// Wraps the raw MailItem with WithComCleanup, so this instance's Dispose also disposes
        /// that holder.
        /// </summary>
        public MailItemWrapper(MailItem mailItem) : this(mailItem.WithComCleanup()) { }

        public MailItemWrapper(ComObjectWrapper<MailItem> mailItem)
        {
            _mailItem = mailItem;
            Subject = _mailItem.Resource.Subject;
            EntryID = _mailItem.Resource.EntryID;
            // The as-cast yields null when Parent is not a MAPIFolder; Parent and Dispose then
            // skip the folder.
            _parent = (mailItem.Resource.Parent as MAPIFolder)?.WithComCleanup();
        }

        public string Subject { get; }

        public string HtmlBody
        {
            get
            {
                try
                {
                    // Only OutOfMemoryException is caught, and it is turned into an empty string;
                    // any other exception reaches the caller.
                    return _mailItem.Resource.HTMLBody;
                }
                catch (OutOfMemoryException ex)
                {
                    _logger.Error(ex, "OutOfMemoryException while try get heml body. Mail size is {0}.", _mailItem.Resource.Size);
                    return string.Empty;
                }
            }
        }

        public string Body
        {
            get
            {
                try
                {
                    return _mailItem.Resource.Body;
                }
                catch (OutOfMemoryException ex)
                {
                    _logger.Error(ex, "OutOfMemoryException while try get body. Mail size is {0}.", _mailItem.Resource.Size);
                    return string.Empty;
                }
            }
        }

        public Conversation GetConversation()
        {
            try
            {
                // Every exception is caught here, so callers get null and must check for it.
                return _mailItem.Resource.GetConversation();
            }
            catch (System.Exception e)
            {
                _logger.Error(e, "An error while try get conversation. Mail size is {0}.", _mailItem.Resource.Size);
                return null;
            }
        }

        public string EntryID { get; }

        public Microsoft.Office.Interop.Outlook.MAPIFolder Parent => _parent?.Resource;

        /// <summary>
        /// Returns the wrapped COM object directly; it is still disposed through this wrapper's
        /// Dispose.
        /// </summary>
        public MailItem Item => _mailItem.Resource;

        public void Dispose()
        {
            // The mail holder is disposed first, then the parent holder, if there is one.
            _mailItem.Dispose();
            _parent?.Dispose();
        }
    }
}
