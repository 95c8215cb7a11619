/*
 * Maps an Outlook item to an EntryKey. A TaskItem that passes AddinItemsFilter becomes an Activity
 * key built through a TaskAdapter. A MailItem with the linked message class becomes a MailItem key
 * that carries its linked id. Any other item, a filtered-out task, or a COM failure while reading
 * mail properties yields null.
 */
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Services;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;
using Evtalix.Office.Outlook.Extensions;
using System.Runtime.InteropServices;
using Evtalix.Office.Outlook.Ui;

namespace Evtalix.Office.Outlook.Addin
{
    public class TaskAdapterEntryKeyProvider : IEntryKeyProvider
    {

        public EntryKey GetKeyFromItem(object item)
        {
            // The as-cast gives null for non-task items, which then fall through to the mail
            // check.
            var ti = item as Microsoft.Office.Interop.Outlook.TaskItem;
            if (ti != null && AddinItemsFilter.IsValidItem(ti))
            {
                // Every value is copied into the EntryKey before the using block disposes the
                // adapter; for activities the Email field carries the project name.
                using (var ta = new TaskAdapter(ti))
                {
                    return new EntryKey
                    {
                        EntryType = EntryType.Activity,
                        EntryID = ta.EntryID,
                        Subject = ta.Name,
                        Email = ta.ProjectName,
                        LinkedId = ta.TaskId.ToStringId()
                    };
                }
            }

            var s = item as Microsoft.Office.Interop.Outlook.MailItem;
            if (s != null)
            {
                // A COMException while reading MessageClass, Sender or the linked id is swallowed,
                // so such a mail item falls through and gets null.
                try
                {
                    if (s.MessageClass == MailItemLink.MessageClassMailItemLinked)
                    {
                        int? linkedId = MailItemLink.GetLinkedId(s);

                        return new EntryKey
                        {
                            EntryType = EntryType.MailItem,
                            EntryID = s.EntryID,
                            Subject = s.Subject,
                            Email = s.Sender.GetAddressEntryEmail(),
                            LinkedId = linkedId.ToStringId()
                        };
                    }
                }
                catch (COMException)
                {
                }
            }
            // Reached for unsupported item types, filtered-out tasks, unlinked mail and mail whose
            // properties could not be read.
            return null;
        }
    }
}
