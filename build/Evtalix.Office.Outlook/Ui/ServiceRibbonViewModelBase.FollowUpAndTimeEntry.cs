/*
 * Ribbon callbacks for an Outlook add-in. They set follow-up flags, tags and colored stars on the
 * selected items, and decide whether the current ribbon context belongs to the add-in's data
 * store. They also toggle which of two ribbon tabs leads the layout, and submit time entries for
 * selected appointments, tasks and mails to the shared TimeTrackerStore. Each callback accepts
 * either an IRibbonControl, whose Context is used, or the context object itself. IsLoginTabVisible
 * is shared state: the expand and click handlers write it, and AdjustRibbonLayout reads it to
 * order its two layout calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Framework.Events;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Events;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;

using Caliburn.Micro;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

using NLog;

using AppointmentItem = Microsoft.Office.Interop.Outlook.AppointmentItem;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using TaskItem = Microsoft.Office.Interop.Outlook.TaskItem;

namespace Evtalix.Office.Outlook.Ui
{
    public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase, IHandle<SettingChanged<ClientSettings>>,
        IHandle<SyncServiceProgressInfo>, IHandle<ShowMyAssigneeFolderRequest>, IHandle<AppInitialized>
    {
        /// <summary>
        /// Flags the selected items with Redmine.Or. Unlike the "my" variants below, it does not
        /// first check the data-store context.
        /// </summary>
        public void AddFollowUp(object sender)
        {
            OutlookHelper.SetFollowUpFlagForSelectedItem(sender as IRibbonControl, Redmine.Or, "Follow up");
        }

        /// <summary>
        /// Flags with Redmine.My, but only when IsDataStoreContextItems accepts the context.
        /// Otherwise nothing happens.
        /// </summary>
        public void AddToMyFollowUp(object sender)
        {
            if (IsDataStoreContextItems(sender))
                OutlookHelper.SetFollowUpFlagForSelectedItem(sender as IRibbonControl, Redmine.My, "Follow up");
        }

        public void AddTag(object sender)
        {
            OutlookHelper.AddTag(sender as IRibbonControl, "Follow up");
        }

        public void AddEasyRedmineIdTag(object sender)
        {
            OutlookHelper.AddEasyRedmineIdTag(sender as IRibbonControl);
        }

        /// <summary>
        /// Mails, appointments and tasks in the selection each get their own fixed argument for
        /// AddColoredStarsAttribute. Any other context is ignored.
        /// </summary>
        public void AddStars(object sender)
        {
            var explorer = (sender as IRibbonControl)?.Context ?? sender;

            if (explorer is Selection selection)
            {
                OutlookHelper.AddColoredStarsAttribute(selection.OfType<MailItem>(), 4);
                OutlookHelper.AddColoredStarsAttribute(selection.OfType<AppointmentItem>(), 8);
                OutlookHelper.AddColoredStarsAttribute(selection.OfType<TaskItem>(), 13);
            }
        }

        public void AddMyTasksFollowUpLabel(object sender)
        {
            if (IsDataStoreContextItems(sender))
                OutlookHelper.SetFollowUpFlagForSelectedItem(sender as IRibbonControl, Redmine.My, "Follow up");
        }

        /// <summary>
        /// This is the out-parameter form of the bool overload below and returns the same answer.
        /// The attribute only silences a naming inspection.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public void IsDataStoreContextItems(object sender, out bool result)
        {
            result = IsDataStoreContextItems(sender);
        }

        /// <summary>
        /// Checks are tried in order: Selection, IList&lt;object&gt;, MAPIFolder, then a single
        /// item. For a selection or list, only TaskItems count, and at least one must pass
        /// IsValidItem. For example, a selection of three mails returns false, and so does an empty
        /// selection.
        /// </summary>
        public bool IsDataStoreContextItems(object sender)
        {
            var context = (sender as IRibbonControl)?.Context ?? sender;

            // Because this copy is dynamic, the final IsValidItem call binds at run time on the
            // object's actual type rather than on object.
            dynamic item = context;

            if (context is Selection selection)
            {
                return selection.OfType<TaskItem>().Any(AddinItemsFilter.IsValidItem);
            }

            if (context is IList<object> items)
            {
                return items.OfType<TaskItem>().Any(AddinItemsFilter.IsValidItem);
            }

            // A folder (of the folder context menus) counts when it is in the add-in's store:
            // IsValidItem knows items only.
            if (context is MAPIFolder folder)
            {
                // With no connection, no folder qualifies. Otherwise the folder's StoreID must
                // equal the connected store's ID.
                return OlConnection != null && folder.StoreID == OlConnection.Store.StoreId;
            }

            return AddinItemsFilter.IsValidItem(item);
        }

        /// <summary>
        /// The data-store selection state is refreshed before the login tab is hidden.
        /// </summary>
        public void EasyRedmineExpanded(object sender)
        {
            DataStoreSelectionChanged(sender);
            IsLoginTabVisible = false;
        }

        public void LoginTiltExpanded(object sender)
        {
            IsLoginTabVisible = true;
        }

        public void LoginTiltClicked(object sender)
        {
            IsLoginTabVisible = true;
        }

        /// <summary>
        /// Whichever tab IsLoginTabVisible marks as shown is adjusted first, then the other one.
        /// </summary>
        public void AdjustRibbonLayout(IRibbonControl sender)
        {
            if (IsLoginTabVisible)
            {
                AdjustRibbonLayout(sender, "Login_tab");
                AdjustRibbonLayout(sender, Redmine.Label);
            }
            else
            {
                AdjustRibbonLayout(sender, Redmine.Label);
                AdjustRibbonLayout(sender, "Login_tab");
            }
        }


        /// <summary>
        /// Acts only when the context is a Selection holding at least one item. Appointments are
        /// handled first, then tasks, then mails, and each submission is awaited before the next
        /// starts. Appointments ignore the control's Tag; for tasks and mails the Tag picks the
        /// time span.
        /// </summary>
        public async void AddTimeEntry(IRibbonControl sender)
        {
            if (sender.Context is Selection selection && selection.Count >= 1)
            {
                // Materialized once, so the same provider list is reused for every task and mail
                // in the loop.
                var entryKeyProviders = IoC.GetAll<IEntryKeyProvider>().ToList();
                var store = IoC.Get<TimeTrackerStore>();

                foreach (var item in selection.OfType<AppointmentItem>())
                {
                    // Stays empty if reading SendUsingAccount throws, and becomes null when the
                    // item has no sending account.
                    var email = "";
                    try
                    {
                        email = item.SendUsingAccount?.SmtpAddress;
                    }
                    catch (System.Exception ex)
                    {
                        _logger.Error(ex, "An error while get SendUsingAccount");
                    }

                    // Appointments always build their own key; the entry-key providers are never
                    // consulted for them.
                    var key = new EntryKey()
                    {
                        EntryType = EntryType.Appointment,
                        EntryID = item.EntryID,
                        Subject = item.Subject,
                        Email = email
                    };

                    // The span runs from the appointment's Start to its End. The client name is
                    // Companies, or Organizer only when Companies is null; an empty string is kept
                    // as is.
                    await store.SubmitTimeEntry(key, 
                        item.Start.WrapOutlookDateTime(),
                        item.End.WrapOutlookDateTime(),
                        item.Companies ?? item.Organizer);
                }

                foreach (TaskItem item in selection.OfType<TaskItem>())
                {
                    // Owner is used only when Companies is null.
                    var clientName = item.Companies ?? item.Owner;
                    var email = "";
                    try
                    {
                        email = item.SendUsingAccount?.SmtpAddress;
                    }
                    catch (System.Exception ex)
                    {
                        _logger.Error(ex, "An error while get SendUsingAccount");
                    }

                    // The first provider that returns a non-null key wins, in the order IoC
                    // returns them. If every provider returns null, a TaskItem key built from the
                    // item is used.
                    var key = entryKeyProviders.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x => x != null)
                              ?? new EntryKey()
                              {
                                  EntryType = EntryType.TaskItem,
                                  EntryID = item.EntryID,
                                  Subject = item.Subject,
                                  Email = email
                              };
                    // Tag is compared as a string. For example, Tag "3" submits from the task's
                    // StartDate with a three-hour TimeSpan. A Tag matching no branch submits
                    // nothing for this item.
                    if (sender.Tag == "1")
                    {
                        await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(1), clientName);
                    }
                    else if (sender.Tag == "2")
                    {
                        await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(2), clientName);
                    }
                    else if (sender.Tag == "3")
                    {
                        await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(3), clientName);
                    }
                    else if (sender.Tag == "4")
                    {
                        await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(4), clientName);
                    }
                    else if (sender.Tag == "5")
                    {
                        await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(5), clientName);
                    }
                    else if (sender.Tag == "6")
                    {
                        await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(6), clientName);
                    }
                    else if (sender.Tag == "day")
                    {
                        // "day" passes the number 1 rather than a TimeSpan or an end time, so it
                        // reaches a different SubmitTimeEntry overload.
                        await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), 1, clientName);
                    }
                    else if (sender.Tag == "fromstart")
                    {
                        // The end is the current local time and is passed without
                        // WrapOutlookDateTime.
                        await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), DateTime.Now, clientName);
                    }
                    else if (sender.Tag == "fromstarttodue")
                    {
                        // Only tasks have this branch; the end is the task's DueDate.
                        await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), item.DueDate.WrapOutlookDateTime(), clientName);
                    }
                }

                // Mails use ReceivedTime as the start time, and the same Tag values choose the
                // span.
                foreach (MailItem item in selection.OfType<MailItem>())
                {
                    // SenderName is used only when Companies is null.
                    var clientName = item.Companies ?? item.SenderName;
                    // The email comes from the mail's sender address entry, not from the sending
                    // account as for appointments and tasks.
                    var email = item.Sender.GetAddressEntryEmail();

                    var key = entryKeyProviders.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x => x != null)
                              ?? new EntryKey()
                              {
                                  EntryType = EntryType.MailItem,
                                  EntryID = item.EntryID,
                                  Subject = item.Subject,
                                  Email = email
                              };
                    if (sender.Tag == "1")
                    {
                        await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(1), clientName);
                    }
                    else if (sender.Tag == "2")
                    {
                        await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(2), clientName);
                    }
                    else if (sender.Tag == "3")
                    {
                        await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(3), clientName);
                    }
                    else if (sender.Tag == "4")
                    {
                        await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(4), clientName);
                    }
                    else if (sender.Tag == "5")
                    {
                        await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(5), clientName);
                    }
                    else if (sender.Tag == "6")
                    {
                        await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(6), clientName);
                    }
                    else if (sender.Tag == "day")
                    {
                        await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), 1, clientName);
                    }
                    else if (sender.Tag == "fromstart")
                    {
                        // Mails have no "fromstarttodue" branch, so that Tag submits nothing for
                        // them.
                        await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), DateTime.Now, clientName);
                    }
                }
            }
        }
    }
}
