/*
 * Turns each mail item in the active Outlook explorer selection into a DropOnTaskData and passes
 * it to the event's ProcessFropData. For each mail it copies header and body fields, then saves
 * the item as a .msg file in a product-named temp folder and reads that file back into a memory
 * stream. After the user confirms, it does the same for the mail's attachments. For rich-text mail
 * it also writes the RTF body to a .rtf file and adds that file's path. Each file step runs inside
 * the logger's non-critical exception wrapper, so a failure there does not stop the remaining
 * steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Ui.Events;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Resrces;
using Evtalix.Services.Ui.Events;
using Caliburn.Micro;
using Microsoft.Office.Interop.Outlook;
using NLog;

namespace Evtalix.Office.Outlook.Events
{
    public class DragAndDropFileEventHandler : StartableUiEventBase<DragAndDropFileEvent>
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly OutlookConnection _outlookConnection;
        private readonly IWindowManager _windowManager;

        public DragAndDropFileEventHandler(OutlookConnection outlookConnection,
            IWindowManager windowManager)
        {
            _outlookConnection = outlookConnection;
            _windowManager = windowManager;
        }

        public override void Handle(DragAndDropFileEvent message)
        {
            // Files are staged in a per-product subfolder of the user's temp path, which is
            // created on first use.
            var tempPath = Path.Combine(Path.GetTempPath(), EvtalixApplication.ProductName);

            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            // The mails come from the current explorer selection rather than from the event
            // message.
            foreach (MailItem item in _outlookConnection.Application.GetActiveExplorerSelection().MailItems)
            {
                var dropDate = new DropOnTaskData();
                dropDate.IsMail = true;
                dropDate.MailSubject = item.Subject;
                dropDate.MailBody = item.Body;
                dropDate.MailHtmlBody = item.HTMLBody;
                dropDate.MailSenderName = item.SenderName;
                dropDate.MailSenderEmailAddress = item.Sender.GetAddressEntryEmail();
                dropDate.MailReceivedTime = item.ReceivedTime;

                _logger.DoAndHandleAsNonCriticalException(() =>
                {
                    // A file left behind by an earlier drop under the same escaped subject is
                    // deleted first, so SaveAs writes a fresh copy.
                    var fileName = Path.Combine(tempPath, item.Subject.EscapeForFileName() + ".msg");
                    File.Delete(fileName);
                    item.SaveAs(fileName);
                    // The file's content is copied into memory and keyed by the bare file name, so
                    // the data no longer depends on the temp file.
                    var memoryStream = new MemoryStream();
                    using (var fileStream = File.OpenRead(fileName))
                    {
                        fileStream.CopyTo(memoryStream);
                    }
                    dropDate.StreamAttachments.Add(Path.GetFileName(fileName), memoryStream);
                });

                // The dialog appears once per mail and only when the mail has attachments;
                // anything other than a true result leaves the attachments out.
                if (item.Attachments.Count > 0)
                {
                    var messageViewModel = new ConfirmationBoxViewModel
                    {
                        Title = ProductInfo.Current.ProductName,
                        Message = EpUiResx.ConfirmationBox_DragAndDrop_Mail_With_Attachment_Message
                    };

                    if (_windowManager.ShowDialog(messageViewModel) == true)
                    {
                        foreach (Attachment attachment in item.Attachments)
                        {
                            // Each attachment is wrapped on its own, so one failing attachment
                            // does not stop the others.
                            _logger.DoAndHandleAsNonCriticalException(() =>
                            {
                                var fileName = attachment.FileName.EscapeForFileName();
                                var file = Path.Combine(tempPath, fileName);
                                File.Delete(file);
                                attachment.SaveAsFile(file);

                                var memoryStream = new MemoryStream();
                                using (var fileStream = File.OpenRead(file))
                                {
                                    fileStream.CopyTo(memoryStream);
                                }
                                dropDate.StreamAttachments.Add(Path.GetFileName(file), memoryStream);
                            });
                        }
                    }
                }

                _logger.DoAndHandleAsNonCriticalException(() =>
                {
                    // Rich-text bodies are added by file path instead of as a stream, and an
                    // RTFBody that is not a byte array is skipped.
                    if (item.BodyFormat == OlBodyFormat.olFormatRichText)
                    {
                        var escapeFileName = item.Subject.EscapeForFileName();

                        if (item.RTFBody is byte[] rtfBody)
                        {
                            var file = Path.Combine(tempPath, escapeFileName + ".rtf");
                            File.Delete(file);
                            File.WriteAllBytes(file, rtfBody);
                            dropDate.FileAttachments.Add(file);
                        }
                    }
                });

                // Each mail is handed over as soon as its data is gathered, with one call per
                // selected mail.
                message.ProcessFropData(dropDate);
            }
        }
    }
}
