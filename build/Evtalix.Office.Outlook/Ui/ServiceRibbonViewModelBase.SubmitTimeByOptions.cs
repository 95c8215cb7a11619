/*
 * Submits time-tracker entries for the Outlook items currently selected when a ribbon control is
 * clicked. Appointments are processed first, then tasks, then mail, and each submission is awaited
 * before the next item starts. Each item gets an EntryKey and a start time. Appointments always
 * use their own start and end times. Tasks and mail take the length from the control's Tag, which
 * can be a number of hours, "day", "fromstart" or, for tasks, "fromstarttodue".
 */
using System;
using System.Linq;
using Evtalix.EasyProjects.Ui;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Events;
using Evtalix.Model;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Services;
using Caliburn.Micro;
using Evtalix.Framework;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Evtalix.Framework.Events;
using DataFormats = System.Windows.DataFormats;
using Evtalix.TimeTracker.Ui;
using Exception = System.Exception;
using Evtalix.TimeTracker.Ui.Model;


namespace Evtalix.Office.Outlook.Ui
{
	// ReSharper disable once PartialTypeWithSinglePart
    public abstract partial class ServiceRibbonViewModelBase :
        RibbonViewModelBase,
        IHandle<SettingChanged<ClientSettings>>,
        IHandle<SyncServiceProgressInfo>,
        IHandle<ShowMyAssigneeFolderRequest>,
        IHandle<AppInitialized>
    {
        public async void OnSubmitTimeByOptions(IRibbonControl sender)
        {
            // The ribbon passes the Outlook selection as the control's Context; any other context
            // type becomes null here.
            var selection = sender.Context as Selection;

            // An empty or absent selection ends the handler before any services are resolved.
            if (selection == null || selection.Count < 1)
            {
                return;
            }

            // The providers are resolved once and reused for every task and mail item in this
            // click.
            var sources = IoC.GetAll<IEntryKeyProvider>().ToList();
            var tracker = IoC.Get<TimeTrackerStore>();

            // Appointments ignore the Tag and never consult the key providers, so every selected
            // appointment is submitted for its own start-to-end span.
            foreach (var item in selection.OfType<AppointmentItem>())
            {
                string account = "";

                // If reading the send account throws, the error is logged and the account stays an
                // empty string. If the account or its address is null, the value becomes null
                // instead.
                try
                {
                    account = item?.SendUsingAccount?.SmtpAddress;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "An error while get SendUsingAccount");
                }

                // The key identifies the entry by Outlook EntryID, with the subject and sender
                // address attached.
                var key = new TimeTracker.Ui.Model.EntryKey
                {
                    EntryType = EntryType.Appointment,
                    EntryID = item.EntryID,
                    Subject = item.Subject,
                    Email= account
                };
                 // The owner shown on the entry prefers the Companies field and falls back to the
                 // organizer when Companies is null.
                 await tracker.SubmitTimeEntry(key, item.Start.WrapOutlookDateTime(), item.End.WrapOutlookDateTime(), item.Companies??item.Organizer);
            }

            // Tasks are dated from StartDate, and their owner falls back from Companies to Owner.
            foreach (var item in selection.OfType<TaskItem>())
            {                
                var owner = item.Companies?? item.Owner;
                string account = "";
                try
                {
                    account = item?.SendUsingAccount?.SmtpAddress;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "An error while get SendUsingAccount");
                }


                // The first provider that returns a non-null key wins, and later providers are not
                // asked. Only when every provider returns null is a plain TaskItem key built from
                // the item itself.
                var key = sources.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x => x != null) ?? new TimeTracker.Ui.Model.EntryKey
                {

                    EntryType = EntryType.TaskItem,
                    EntryID = item.EntryID,
                    Subject = item.Subject,
                    Email = account
                };




                // The numeric tags map directly to durations. For example, Tag "3" with a
                // StartDate of 09:00 submits 09:00 plus three hours.
                if (sender.Tag == "1")
                {
                     await tracker.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(1),owner);
                }
                else if (sender.Tag == "2")
                {
                     await tracker.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(2),owner);
                }
                else if (sender.Tag == "3")
                {
                     await tracker.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(3),owner);
                }
                else if (sender.Tag == "4")
                {
                     await tracker.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(4),owner);
                }
                else if (sender.Tag == "5")
                {
                     await tracker.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(5),owner);
                }
                else if (sender.Tag == "6")
                {
                     await tracker.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(6),owner);
                }
                else if (sender.Tag == "day")
                {
                     // "day" passes the integer 1 rather than a TimeSpan or end time, which
                     // selects a different SubmitTimeEntry overload.
                     await tracker.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), 1,owner);
                }
                else if (sender.Tag == "fromstart")
                {
                     // "fromstart" ends the entry at the local time of the click.
                     await tracker.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), DateTime.Now,owner);
                }
                else if (sender.Tag == "fromstarttodue")
                {
                     // "fromstarttodue" spans the task's StartDate to its DueDate. A Tag matching
                     // none of these branches submits nothing for the item.
                     await tracker.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), item.DueDate.WrapOutlookDateTime(),owner);
                }

            }

            // Mail items are dated from ReceivedTime, and their owner falls back from Companies to
            // SenderName.
            foreach (var item in selection.OfType<MailItem>())
            {
                var owner = item.Companies ?? item.SenderName;
                // Unlike the appointment and task paths, this address lookup is not wrapped in a
                // try block.
                var Email = item.Sender.GetAddressEntryEmail();

                // Providers are consulted the same way as for tasks, with a MailItem key built
                // from the message as the fallback.
                var key = sources.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x => x != null) ?? new TimeTracker.Ui.Model.EntryKey
                {
                    EntryType = EntryType.MailItem,
                    EntryID = item.EntryID,
                    Subject = item.Subject,
                    Email = Email
                };

                // The duration tags behave as for tasks but are measured from the received time.
                // For example, Tag "2" on mail received at 14:00 covers 14:00 to 16:00.
                if (sender.Tag == "1")
                {
                     await tracker.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(1),owner);
                }
                else if (sender.Tag == "2")
                {
                     await tracker.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(2),owner);
                }
                else if (sender.Tag == "3")
                {
                     await tracker.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(3),owner);
                }
                else if (sender.Tag == "4")
                {
                     await tracker.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(4),owner);
                }
                else if (sender.Tag == "5")
                {
                     await tracker.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(5),owner);
                }
                else if (sender.Tag == "6")
                {
                     await tracker.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(6),owner);
                }
                else if (sender.Tag == "day")
                {
                     await tracker.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), 1,owner);
                }
                else if (sender.Tag == "fromstart")
                {
                     // Mail has no "fromstarttodue" branch, so that Tag submits nothing for mail
                     // items.
                     await tracker.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), DateTime.Now,owner);
                }
            }
        }
    }
}
