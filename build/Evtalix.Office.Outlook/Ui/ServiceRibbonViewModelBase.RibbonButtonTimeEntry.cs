/*
 * Turns a ribbon button click on the selected Outlook items into time entries sent to the
 * TimeTrackerStore. OnRibbonBtnClick reads the selection from the button's context and builds an
 * EntryKey for each appointment, task and mail item. It awaits one SubmitTimeEntry call per item,
 * handling all appointments first, then tasks, then mails. Appointments always use their own start
 * and end times. For tasks and mails, the button's Tag picks either a fixed duration or a time
 * span.
 */
namespace Evtalix.Office.Outlook.Ui
{
    using Evtalix.EasyProjects.Ui;
    using Evtalix.EasyProjects.Ui.Events;
    using Evtalix.Framework;
    using Evtalix.Framework.Settings;
    using Evtalix.Framework.Ui.Events;
    using Evtalix.Office.Outlook.Extensions;
    using Evtalix.Services;
    using Caliburn.Micro;
    using NLog;
    using System.Linq;
    using Evtalix.Office.Common;
    using Microsoft.Office.Interop.Outlook;
    using Evtalix.Resrces;
    using System.Threading.Tasks;
    using Model;
    using System.Windows.Threading;
    using Evtalix.TimeTracker.Ui;
    using Evtalix.TimeTracker.Ui.Model;
    using Task = System.Threading.Tasks.Task;
    using Microsoft.Office.Tools.Ribbon;

    public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase, IHandle<SettingChanged<ClientSettings>>, IHandle
    {

        #region 方法
        /// <summary>
        /// Does nothing unless the button context is a Selection holding at least one item. Each
        /// submission is awaited before the next item is read, so entries go to the store one at a
        /// time in selection order within each item type.
        /// </summary>
        public async Task OnRibbonBtnClick(Microsoft.Office.Interop.Outlook.Application application, RibbonButton sender)
        {
            if (sender.Context is Selection selection && selection.Count >= 1)
            {
                // Resolved once per click and shared by all three loops below.
                var store = IoC.Get<TimeTrackerStore>();
                foreach (var appointmentItem in selection.OfType<AppointmentItem>())
                {
                    // Starts as an empty string so that a failed account lookup still leaves an
                    // address. If SendUsingAccount is null, the ?. yields null instead, so Email
                    // can be null.
                    var email = "";
                    try
                    {
                        email = appointmentItem.SendUsingAccount?.SmtpAddress;
                    }
                    catch (System.Exception e)
                    {
                        // The failure is only logged; the appointment is still submitted with the
                        // email left as it was.
                        _logger.Error(e, "An error while get SendUsingAccount");
                    }

                    // Appointments ignore sender.Tag. The entry covers Start to End as converted
                    // by WrapOutlookDateTime.
                    var key = new EntryKey()
                    {
                        EntryType = EntryType.Appointment,
                        EntryID = appointmentItem.EntryID,
                        Subject = appointmentItem.Subject,
                        Email = email,
                    };
                    // The company falls back to Organizer when Companies is null.
                    await store.SubmitTimeEntry(key, appointmentItem.Start.WrapOutlookDateTime(), appointmentItem.End.WrapOutlookDateTime(), appointmentItem.Companies ?? appointmentItem.Organizer);
                }
                foreach (var taskItem in selection.OfType<TaskItem>())
                {
                    // The company falls back to the task Owner when Companies is null.
                    string company = taskItem.Companies ?? taskItem.Owner;
                    var email = "";
                    try
                    {
                        email = taskItem.SendUsingAccount?.SmtpAddress;
                    }
                    catch (System.Exception e)
                    {
                        // As with appointments, the task is still submitted after a failed account
                        // lookup.
                        _logger.Error(e, "An error while get SendUsingAccount");
                    }
                    var entry = new EntryKey()
                    {
                        EntryType = EntryType.TaskItem,
                        EntryID = taskItem.EntryID,
                        Subject = taskItem.Subject,
                        Email = email,
                    };
                    // Tags "1" to "6" submit that many hours as a TimeSpan; for example, "3" gives
                    // TimeSpan.FromHours(3). A Tag that matches no branch submits nothing for this
                    // task.
                    if (sender.Tag == "1")//1小时
                    {
                        await store.SubmitTimeEntry(entry, System.TimeSpan.FromHours(1), company);
                    }
                    else if (sender.Tag == "2")//2小时
                    {
                        await store.SubmitTimeEntry(entry, System.TimeSpan.FromHours(2), company);
                    }
                    else if (sender.Tag == "3")//3小时
                    {
                        await store.SubmitTimeEntry(entry, System.TimeSpan.FromHours(3), company);
                    }
                    else if (sender.Tag == "4")//4小时
                    {
                        await store.SubmitTimeEntry(entry, System.TimeSpan.FromHours(4), company);
                    }
                    else if (sender.Tag == "5")//5小时
                    {
                        await store.SubmitTimeEntry(entry, System.TimeSpan.FromHours(5), company);
                    }
                    else if (sender.Tag == "6")//6小时
                    {
                        await store.SubmitTimeEntry(entry, System.TimeSpan.FromHours(6), company);
                    }
                    else if (sender.Tag == "day")//1天
                    {
                        // "day" uses the overload that takes a number and passes 1 instead of a
                        // TimeSpan.
                        await store.SubmitTimeEntry(entry, 1, company);
                    }
                    else if (sender.Tag == "fromstart")//   当前时间-start
                    {
                        // "fromstart" spans from the task StartDate to the current local time.
                        await store.SubmitTimeEntry(entry, taskItem.StartDate.WrapOutlookDateTime(), System.DateTime.Now, company);
                    }
                    else if (sender.Tag == "fromstarttodue")//   start-due
                    {
                        // "fromstarttodue" spans from the task StartDate to its DueDate.
                        await store.SubmitTimeEntry(entry, taskItem.StartDate.WrapOutlookDateTime(), taskItem.DueDate.WrapOutlookDateTime(), company);
                    }
                }
                // Mail items read the sender address directly, with no try/catch around it.
                foreach (var mailItem in selection.OfType<MailItem>())
                {
                    // The company falls back to SenderName when Companies is null.
                    string company = mailItem.Companies ?? mailItem.SenderName;
                    var email = mailItem.SenderEmailAddress;
                    var key = new EntryKey()
                    {
                        EntryType = EntryType.MailItem,
                        EntryID = mailItem.EntryID,
                        Subject = mailItem.Subject,
                        Email = email,
                    };
                    // Uses the same Tag mapping as tasks, except that there is no "fromstarttodue"
                    // branch, so that Tag submits nothing for a mail.
                    if (sender.Tag == "1")//1小时
                    {
                        await store.SubmitTimeEntry(key, System.TimeSpan.FromHours(1), company);
                    }
                    else if (sender.Tag == "2")//2小时
                    {
                        await store.SubmitTimeEntry(key, System.TimeSpan.FromHours(2), company);
                    }
                    else if (sender.Tag == "3")//3小时
                    {
                        await store.SubmitTimeEntry(key, System.TimeSpan.FromHours(3), company);
                    }
                    else if (sender.Tag == "4")//4小时
                    {
                        await store.SubmitTimeEntry(key, System.TimeSpan.FromHours(4), company);
                    }
                    else if (sender.Tag == "5")//5小时
                    {
                        await store.SubmitTimeEntry(key, System.TimeSpan.FromHours(5), company);
                    }
                    else if (sender.Tag == "6")//6小时
                    {
                        await store.SubmitTimeEntry(key, System.TimeSpan.FromHours(6), company);
                    }
                    else if (sender.Tag == "day")//1天
                    {
                        await store.SubmitTimeEntry(key, 1, company);
                    }
                    else if (sender.Tag == "fromstart")//   当前时间-start
                    {
                        // For a mail, "fromstart" measures from ReceivedTime to the current local
                        // time.
                        await store.SubmitTimeEntry(key, mailItem.ReceivedTime.WrapOutlookDateTime(), System.DateTime.Now, company);
                    }
                }
            }
        }

        #endregion
    }
}
