/*
 * Logs time for the Outlook items selected when a ribbon control is clicked. Each selected
 * appointment, task or mail item becomes an entry key, which is submitted with a duration or time
 * span to the time tracker store. Appointments are handled first, then tasks, then mails, and each
 * submission is awaited before the next begins. For tasks and mails, the registered entry key
 * providers get the first chance to supply the key, and a key built from the item itself is the
 * fallback.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Events;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;
using Autofac;
using Caliburn.Micro;
using NLog;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook.Ui
{
    public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase,IHandle<SettingChanged<ClientSettings>>,
        IHandle<SyncServiceProgressInfo>, IHandle<ShowMyAssigneeFolderRequest>, IHandle<AppInitialized>
    {
        #region Methods

        public virtual async Task TimeClick(Microsoft.Office.Core.IRibbonControl sender)
        {
            // The context is cast with "as", so a click whose context is not a Selection gives
            // null and the method returns without submitting anything.
            var selection = sender.Context as Selection;
            if (selection != null && selection.Count >= 1)
            {
                // The providers are resolved once and copied into a list, so every task and mail
                // item below queries the same set.
                var timeTrackerEntryProviders = IoC.GetAll<IEntryKeyProvider>().ToList();
                var timeTracker = IoC.Get<TimeTrackerStore>();

                foreach (var item in selection.OfType<AppointmentItem>())
                {
                    string account = "";
                    try
                    {
                        // Reading the sending account can throw. The error is logged and the email
                        // stays empty. If no account is set, the null-conditional leaves the email
                        // null instead.
                        account = item.SendUsingAccount?.SmtpAddress;
                    }
                    catch (System.Exception ex)
                    {
                        _logger.Error(ex, "An error while get SendUsingAccount");
                    }
                    

                    // Appointments never consult the entry key providers. Their key is always
                    // built from the item's own ID, subject and account email.
                    var entryKey = new EntryKey()
                    {
                        EntryType = EntryType.Appointment,
                        EntryID = item.EntryID,
                        Subject = item.Subject,
                        Email = account
                    };

                    // The control's Tag is ignored for appointments. Time always runs from the
                    // item's start to its end, and the organizer becomes the client only when
                    // Companies is null.
                    await timeTracker.SubmitTimeEntry(entryKey, item.Start.WrapOutlookDateTime(),
                        item.End.WrapOutlookDateTime(), item.Companies??item.Organizer);
                }

                foreach (var item in selection.OfType<TaskItem>())
                {
                    // "??" falls back only on null, so an empty Companies string is kept instead
                    // of the owner.
                    var client = item.Companies ?? item.Owner;
                    string account = "";
                    try
                    {
                        account = item.SendUsingAccount?.SmtpAddress;
                    }
                    catch (System.Exception ex)
                    {
                        _logger.Error(ex, "An error while get SendUsingAccount");
                    }
                    // FirstOrDefault stops at the first provider returning a non-null key, and
                    // later providers are not called. For example, if the first returns null and
                    // the second returns a key, the second's key is used.
                    var entryKey = timeTrackerEntryProviders.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x=>x!=null) ?? 
                        new EntryKey()
                    {
                        EntryType = EntryType.TaskItem,
                        EntryID = item.EntryID,
                        Subject = item.Subject,
                        Email = account
                    };
                    // Tags "1" through "6" submit that many hours. "day" passes 1 to another
                    // overload. "fromstart" runs from the task's start date to now, and
                    // "fromstarttodue" runs from start date to due date. Any other Tag submits
                    // nothing for the item.
                    if (sender.Tag == "1")
                        await timeTracker.SubmitTimeEntry(entryKey, TimeSpan.FromHours(1), client);
                    else if (sender.Tag == "2")
                        await timeTracker.SubmitTimeEntry(entryKey, TimeSpan.FromHours(2), client);
                    else if (sender.Tag == "3")
                        await timeTracker.SubmitTimeEntry(entryKey, TimeSpan.FromHours(3), client);
                    else if (sender.Tag == "4")
                        await timeTracker.SubmitTimeEntry(entryKey, TimeSpan.FromHours(4), client);
                    else if (sender.Tag == "5")
                        await timeTracker.SubmitTimeEntry(entryKey, TimeSpan.FromHours(5), client);
                    else if (sender.Tag == "6")
                        await timeTracker.SubmitTimeEntry(entryKey, TimeSpan.FromHours(6), client);
                    else if (sender.Tag == "day")
                        await timeTracker.SubmitTimeEntry(entryKey, 1, client);
                    else if (sender.Tag == "fromstart")
                        await timeTracker.SubmitTimeEntry(entryKey, item.StartDate.WrapOutlookDateTime(), DateTime.Now, client);
                    else if (sender.Tag == "fromstarttodue")
                        await timeTracker.SubmitTimeEntry(entryKey, item.StartDate.WrapOutlookDateTime(), item.DueDate.WrapOutlookDateTime(), client);
                }

                // Mail items have no "fromstarttodue" branch, so that Tag submits nothing for
                // them.
                foreach (var item in selection.OfType<MailItem>())
                {
                    var client = item.Companies ?? item.SenderName;
                    // The email comes from the sender's address entry, not the sending account
                    // used for tasks and appointments.
                    var contactEmail = item.Sender.GetAddressEntryEmail();

                    var entryKey = timeTrackerEntryProviders.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x => x != null) ??
                        new EntryKey()
                    {
                        EntryType = EntryType.MailItem,
                        EntryID = item.EntryID,
                        Subject = item.Subject,
                        Email = contactEmail
                    };

                    // For mail, "fromstart" measures from the received time up to now.
                    if (sender.Tag == "1")
                        await timeTracker.SubmitTimeEntry(entryKey, TimeSpan.FromHours(1), client);
                    else if (sender.Tag == "2")
                        await timeTracker.SubmitTimeEntry(entryKey, TimeSpan.FromHours(2), client);
                    else if (sender.Tag == "3")
                        await timeTracker.SubmitTimeEntry(entryKey, TimeSpan.FromHours(3), client);
                    else if (sender.Tag == "4")
                        await timeTracker.SubmitTimeEntry(entryKey, TimeSpan.FromHours(4), client);
                    else if (sender.Tag == "5")
                        await timeTracker.SubmitTimeEntry(entryKey, TimeSpan.FromHours(5), client);
                    else if (sender.Tag == "6")
                        await timeTracker.SubmitTimeEntry(entryKey, TimeSpan.FromHours(6), client);
                    else if (sender.Tag == "day")
                        await timeTracker.SubmitTimeEntry(entryKey, 1, client);
                    else if (sender.Tag == "fromstart")
                        await timeTracker.SubmitTimeEntry(entryKey, item.ReceivedTime.WrapOutlookDateTime(), DateTime.Now, client);
                }
            }
        }

        #endregion
    }
}
