/*
 * Turns a task item, or a mail item with the linked-mail message class, into an EntryKey of type
 * HostObject whose LinkedId refers to the linked task. For any other object it returns null. A
 * null result leaves the decision to the next provider or to the caller's own mail, task and
 * appointment handling.
 */
using System.Runtime.InteropServices;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Ui;
using Evtalix.Services;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook.Addin
{
    public class TaskAdapterEntryKeyProvider : IEntryKeyProvider
    {
        public EntryKey GetKeyFromItem(object item)
        {
            Microsoft.Office.Interop.Outlook.TaskItem task;

            // Only task items that pass IsValidItem are read, and the adapter is disposed once the
            // key's values have been copied out of it.
            if ((task = item as Microsoft.Office.Interop.Outlook.TaskItem) != null && task.IsValidItem())
            {
                using (var adapter = new TaskAdapter(task))
                {

                    return new EntryKey
                    {
                        EntryType = EntryType.HostObject,
                        EntryID = adapter.EntryID,
                        Subject = adapter.Name,
                        Email = adapter.ProjectName,
                        LinkedId = adapter.TaskId.ToStringId()
                    };
                }
            }

            MailItem mail;
            if ((mail = item as Microsoft.Office.Interop.Outlook.MailItem) != null)
            {
                // A COMException while reading the mail's message class, link id or sender is
                // swallowed, and the method then returns null.
                try
                {
                    if (mail.MessageClass == MailItemLink.MessageClassMailItemLinked)
                    {
                        var linkedId = MailItemLink.GetLinkedId(mail);

                        return new EntryKey
                        {
                            EntryType = EntryType.HostObject,
                            EntryID = mail.EntryID,
                            Subject = mail.Subject,
                            Email = mail.Sender.GetAddressEntryEmail(),
                            LinkedId = linkedId.ToStringId()
                        };
                    }
                }
                catch (COMException)
                {
                }

            }

            return null;
        }
    }
}
