/*
 * Exports Outlook calendar appointments into project activities, one configured folder at a time.
 * Sync times the whole pass, and SyncInternal does the work: for each sync folder it reads the
 * non-private appointments, matches each one to an existing activity, and then either creates a
 * new activity or reconciles the existing one. Reconciling covers the assignee, watcher, hours,
 * status and time entry, after which the appointment is stamped with the activity id. Activities
 * that no appointment claimed in the pass lose the current user as assignee. The per-folder
 * LastItemModificationDate watermark is the state carried between runs, and outcomes are reported
 * through Notify, with the totals logged from eventsStat.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Model;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Extensions.ComCleanup;
using Evtalix.Office.Outlook.ViewModels;
using Evtalix.Services;
using Evtalix.Services.Events;
using NLog;
using Task = System.Threading.Tasks.Task;
using Activity = Evtalix.Model.Activity;

namespace Evtalix.Office.Outlook.Sync
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// Export Calendar sync actions performer
    /// </summary>
    public class CalendarExportService : QuickSyncServiceBase
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The settings are loaded again on every read, so toggling EnableSync takes effect without
        /// rebuilding the service.
        /// </summary>
        public override bool IsEnabled => SettingsProvider.LoadSettings<CalendarSyncSettings>(nameof(IsEnabled)).EnableSync;

        public override int Order => 7;

        public override SyncFrequency Frequency => SyncFrequency.Sometime;

        /// <summary>
        /// The factory is awaited once per SyncInternal run, and every folder in that run shares
        /// the one connection.
        /// </summary>
        private readonly Func<Task<IConnection>> _conFunc;
        private readonly IProductInfo _productInfo;
        private readonly OlApplicationWrapper _olApplicationWrapper;

        public CalendarExportService(Func<Task<IConnection>> conFunc, OlApplicationWrapper olApplicationWrapper, IProductInfo productInfo)
        {
            _conFunc = conFunc;
            _olApplicationWrapper = olApplicationWrapper;
            _productInfo = productInfo;
        }

        /// <inheritdoc />
        public override async Task Sync(CancellationToken ts)
        {
            // The finally block logs the duration and tracks the telemetry metric even when the
            // sync throws or is cancelled.
            var w = new Stopwatch();

            try
            {
                w.Start();

                await SyncInternal(ts);
            }
            finally
            {
                w?.Stop();

                _logger.Debug("Celandar Export finished in {0} ms.", w.ElapsedMilliseconds);
                EvtalixApplication.Telemetry.TrackMetric(TelemetryMetric.SyncDuration, w.ElapsedMilliseconds);
            }
        }

        private async Task SyncInternal(CancellationToken ts)
        {
            var con = await _conFunc();
            // The current user drives recipient matching, assignee checks, watchers, time entries
            // and the fallback name hash.
            var i_am = (con.AccountInfo.CurrentUser);
            var calendarSyncSettings = SettingsProvider.LoadSettings<CalendarSyncSettings>(nameof(SyncInternal));

            // Each folder has its own try block, so one folder failing with anything other than
            // cancellation is reported as CalendarSyncError and the next folder still runs.
            foreach (var folder in calendarSyncSettings.SyncFolders)
            {
                // This is declared outside the try so the finally block can release whatever COM
                // items were loaded, even after a failure.
                List<Outlook.AppointmentItem> items = null;

                try
                {
                    // The SyncException thrown here is caught by this folder's own handler, so a
                    // folder with no project is reported and then skipped.
                    if (folder.ProjectId.IsEmptyId())
                        throw new SyncException($"Project to sync caleendar {folder.FolderEntryID} with is empty.");

                    var project = await con.Cache.ProjectsNames.GetById(folder.ProjectId.ToStringId());

                    var o = _olApplicationWrapper.GetFolderByEntryID(folder.FolderEntryID);

                    if (o == null)
                        throw new SyncException($"Folder {folder.FolderEntryID} not found.");

                    // When a folder has never been exported, the watermark starts one year before
                    // today, so only items modified since then are processed.
                    var last_mod = folder.LastItemModificationDate ?? DateTime.Today.AddYears(-1);
                    // This is the cut-off for old events. With DaysForOldEvents = 30, it works out
                    // to today minus 29 days.
                    var tooOld = DateTime.Today.AddDays(1 - calendarSyncSettings.DaysForOldEvents);
                    // Both filters exclude olPrivate sensitivity and above. The old-events variant
                    // also requires End on or after the cut-off, which is formatted with the
                    // current culture's "g" pattern.
                    var tx = calendarSyncSettings.DoNotSyncOldEvents
                            ? _olApplicationWrapper.Restrict<Outlook.AppointmentItem>(o, "[End] >= '" + tooOld.ToString("g") + "' AND [Sensitivity] < " + Outlook.OlSensitivity.olPrivate.ToString("D"))
                            : _olApplicationWrapper.Restrict<Outlook.AppointmentItem>(o, "[Sensitivity] < " + Outlook.OlSensitivity.olPrivate.ToString("D"));

                    // Items are processed in ascending modification order so the watermark only
                    // moves forward. The list is materialized so the finally block can release
                    // each item.
                    items = tx.OrderBy(x => x.LastModificationTime).ToList();

                    var prj_details = await con.Ui.GetProjectDetails.Invoke(project.Id);
                    // The current user must be a project member, because that member record is
                    // what gets added to multi-assignee activities.
                    var project_member = (await prj_details.Members.All()).FirstOrDefault(x => x.UserId == i_am.Id.ToId());

                    if (project_member == null)
                        throw new SyncException($"User '{i_am.Name}' not found in project '{project.Name}' members.");

                    _logger.Debug($"Exporting calendar {o.FolderPath} into project '{project.Name}'...");

                    // Matched activities are removed from this list as appointments are walked, so
                    // whatever is left afterwards is treated as having no appointment.
                    var taskIds = await con.Sync.GetTasksInProject(project.Id);
                    // After the first item fails, the watermark stops advancing, so the failed
                    // item has a later modification time than the saved mark and is retried on the
                    // next run.
                    var do_not_update_anymore = false;

                    foreach (var item in items)
                    {
                        try
                        {
                            //find activity linked to appointment
                            Activity existing_act = null;

                            // An activity is matched first by the task id stored on the
                            // appointment by LinkAppointment, and failing that by the name suffix
                            // produced by GetAppoitmentHash.
                            if (AddinItemsFilter.IsValidTaskCalendarEventAdapterItem(item))
                            {
                                var adapter = new TaskCalendarEventAdapter(item);
                                if (adapter.TaskId.IsNotEmptyId())
                                    existing_act = taskIds.FirstOrDefault(x => x.Id.ToId() == adapter.TaskId);
                            }

                            if (existing_act == null)
                            {
                                var appoitmentHash = GetAppoitmentHash(item, i_am);
                                existing_act = taskIds.FirstOrDefault(x => x.Name.EndsWith(appoitmentHash));
                            }

                            // The match is removed before the watermark, age and declined checks.
                            // Appointments skipped below therefore still keep their activity out
                            // of the unassign pass.
                            if (existing_act != null)
                                taskIds.Remove(existing_act);

                            // Appointments not modified since the stored watermark need no update.
                            if (item.LastModificationTime <= last_mod)
                                continue;

                            if (calendarSyncSettings.DoNotSyncOldEvents && item.End < tooOld)
                                continue;

                            // A declined or cancelled appointment is counted as a skip. Its
                            // activity, if matched, was already removed from taskIds, so the
                            // unassign pass leaves it alone too.
                            if (item.ResponseStatus == Outlook.OlResponseStatus.olResponseDeclined
                                    || item.MeetingStatus == Outlook.OlMeetingStatus.olMeetingCanceled
                                    || item.MeetingStatus == Outlook.OlMeetingStatus.olMeetingReceivedAndCanceled)
                            {
                                Notify(EntityEventType.OutlookCalendarSkip);

                                continue;
                            }

                            var item_recipients = item.Recipients.Cast<Outlook.Recipient>().ToList();
                            var current_recipient = item_recipients.Find(x => IsUserRecipient(i_am, x));

                            // This is true when the user is not among the recipients, or when the
                            // user's response is neither declined nor not responded. The && pair
                            // binds tighter than ||.
                            bool is_user_responded = current_recipient == null ||
                                                     current_recipient.MeetingResponseStatus != Outlook.OlResponseStatus.olResponseDeclined &&
                                                     current_recipient.MeetingResponseStatus != Outlook.OlResponseStatus.olResponseNotResponded;

                            ActivityDetails act_details;

                            if (existing_act == null)
                            {
                                try
                                {
                                    // The new activity gets an assignee count of 1 or 0 for the
                                    // hours calculation, is created, and only then gets its
                                    // assignee, watcher and time entry.
                                    act_details = await con.Ui.LoadDefaultNewActivity();

                                    act_details.Activity.ProjectId = project.Id;

                                    await FillActivityFromAppoitment(con, act_details, item, is_user_responded ? 1 : 0);

                                    await act_details.CreateThisActivity();
                                    Notify(EntityEventType.OutlookCalendarAdd);

                                    if (act_details.IsMultiAssigneeSupported && is_user_responded)
                                        await act_details.Assignees.Add(new[] { project_member });

                                    if (act_details.IsSingleAssigneeSupported && is_user_responded)
                                        act_details.Activity.SingleAssignee = i_am;

                                    if (act_details.IsWatchersSupported && is_user_responded)
                                        await act_details.Watchers.Add(new[] { i_am });

                                    if (is_user_responded)
                                        await CheckTimeEntries(act_details, i_am, item, calendarSyncSettings);
                                }
                                catch (Exception ex)
                                {
                                    // The error is reported as a failed add and then rethrown to
                                    // the per-item handler, which also stops the watermark from
                                    // advancing.
                                    Notify(EntityEventType.OutlookCalendarAdd, ex);
                                    throw;
                                }

                                // Stamping the activity id on the appointment lets later runs
                                // match by id even if the activity is renamed.
                                LinkAppointment(act_details, item);

                                ts.ThrowIfCancellationRequested();

                                // This path continues before the watermark update further down, so
                                // the watermark only moves for appointments matched to existing
                                // activities.
                                continue;
                            }

                            try
                            {
                                act_details = await con.Ui.GetActivityDetails(existing_act.Id);

                                var changed = false;
                                // This tracks how many assignees the activity will have after
                                // reconciliation, and FillActivityFromAppoitment multiplies the
                                // duration by it.
                                var assignee_count = 0;

                                if (act_details.IsMultiAssigneeSupported)
                                {
                                    var a_list = await act_details.Assignees.All();
                                    var me_a = a_list.FirstOrDefault(x => x.UserId == i_am.Id.ToId());

                                    assignee_count = a_list.Count;

                                    // A user who declined or has not responded is removed, and one
                                    // who has responded is added, so assignment follows the
                                    // meeting response.
                                    if (!is_user_responded && me_a != null)
                                    {
                                        await act_details.Assignees.Remove(me_a);
                                        assignee_count--;
                                        changed = true;
                                    }

                                    if (is_user_responded && me_a == null)
                                    {
                                        await act_details.Assignees.Add(new[] { project_member });
                                        assignee_count++;
                                        changed = true;
                                    }
                                }

                                if (act_details.IsSingleAssigneeSupported)
                                {
                                    var is_assigned = act_details.Activity.SingleAssignee?.Id == i_am.Id;

                                    if (!is_user_responded && is_assigned)
                                    {
                                        act_details.Activity.SingleAssignee = null;
                                        assignee_count = 0;
                                        changed = true;
                                    }

                                    if (is_user_responded && !is_assigned)
                                    {
                                        act_details.Activity.SingleAssignee = i_am;
                                        assignee_count = 1;
                                        changed = true;
                                    }

                                    // On single-assignee activities, a responded user always
                                    // counts as exactly one assignee, whatever the multi-assignee
                                    // branch computed.
                                    if (is_user_responded)
                                        assignee_count = 1;
                                }

                                // The user is added as a watcher on every update where they have
                                // responded, without first checking whether they are already
                                // watching.
                                if (act_details.IsWatchersSupported && is_user_responded)
                                    await act_details.Watchers.Add(new[] { i_am });

                                // The activity is saved only when FillActivityFromAppoitment
                                // reports a changed field. Assignee list changes go through their
                                // own Add and Remove calls.
                                if (await FillActivityFromAppoitment(con, act_details, item, assignee_count))
                                {
                                    await act_details.UpdateActivity();
                                    changed = true;
                                }

                                if (is_user_responded)
                                    changed |= await CheckTimeEntries(act_details, i_am, item, calendarSyncSettings);

                                if (changed)
                                    Notify(EntityEventType.OutlookCalendarUpdate);
                            }
                            catch (Exception ex)
                            {
                                Notify(EntityEventType.OutlookCalendarUpdate, ex);
                                throw;
                            }

                            LinkAppointment(act_details, item);

                            // The watermark is advanced only while no earlier item in this folder
                            // has failed.
                            if (!do_not_update_anymore)
                                folder.LastItemModificationDate = item.LastModificationTime;

                            // Cancellation is checked after each item. OperationCanceledException
                            // is rethrown past the generic handler so it ends the whole sync.
                            ts.ThrowIfCancellationRequested();
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            // Other per-item failures are reported and the loop moves on, but the
                            // watermark is frozen for the rest of this folder.
                            Notify(EntityEventType.CalendarExportError, ex);
                            do_not_update_anymore = true;
                        }
                    }

                    //unassign user from activities whose appointments are gone
                    foreach (var act in taskIds.Where(x => x.IsCurrentUserAssignee && x.Name.EndsWith("]")))
                    {
                        // The leftovers considered are activities where the current user is an
                        // assignee and whose name ends with "]", matching the hash suffix format.
                        // With the old-events option on, those ending before the cut-off are left
                        // untouched.
                        if (calendarSyncSettings.DoNotSyncOldEvents && act.EndDate < tooOld)
                            continue;

                        try
                        {
                            var act_details = await con.Ui.GetActivityDetails(act.Id);

                            if (act_details.IsMultiAssigneeSupported)
                            {
                                var a_list = await act_details.Assignees.All();

                                _logger.Debug($"Unassign user {i_am.Id} from #{act_details.Activity.Id}");

                                var me_a = a_list.FirstOrDefault(x => x.UserId == i_am.Id.ToId());

                                if (me_a != null)
                                {
                                    // The user's share of the estimate is removed first. For
                                    // example, 6 estimated hours over 3 assignees is 2 per
                                    // assignee, leaving 4, clamped at 0, and HoursLeft is reset to
                                    // match.
                                    if (act.EstimatedHours > 0)
                                    {
                                        var per_assignee = act_details.Activity.EstimatedHours / a_list.Count;

                                        act_details.Activity.EstimatedHours = (act_details.Activity.EstimatedHours - per_assignee) <= 0 ? 0 : (act_details.Activity.EstimatedHours - per_assignee);
                                        act_details.Activity.HoursLeft = act_details.Activity.EstimatedHours;

                                        await act_details.UpdateActivity();

                                        Notify(EntityEventType.OutlookCalendarUpdate);
                                    }

                                    await act_details.Assignees.Remove(me_a);
                                    Notify(EntityEventType.OutlookCalendarUnassign);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure to unassign is reported and the loop continues with the
                            // next leftover activity.
                            Notify(EntityEventType.OutlookCalendarUnassign, ex);
                        }

                        ts.ThrowIfCancellationRequested();
                    }

                    //save setting
                    SettingsProvider.UpdateSettings<CalendarSyncSettings>(x => x.SyncFolders = calendarSyncSettings.SyncFolders, nameof(SyncInternal));
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // A folder that throws skips the settings save at the end of its block, so a
                    // watermark moved in that pass is not written by this folder.
                    Notify(EntityEventType.CalendarSyncError, ex);
                }
                finally
                {
                    // Releases the COM references for every loaded appointment, whether the folder
                    // succeeded or failed.
                    items?.ForEach(x => x.ReleaseComObject());
                }

                ts.ThrowIfCancellationRequested();
            }

            // These counts are read from eventsStat once, after all folders have been processed.
            _logger.Debug($"Calendar export finished. Added: {eventsStat[EntityEventType.OutlookCalendarAdd]}, " +
                                                    $"Updated: {eventsStat[EntityEventType.OutlookCalendarUpdate]}, " +
                                                    $"Deleted: {eventsStat[EntityEventType.OutlookCalendarDelete]}, " +
                                                    $"Unassigneed: {eventsStat[EntityEventType.OutlookCalendarUnassign]}, " +
                                                    $"Errors: {eventsStat[EntityEventType.CalendarExportError]}");
        }

        /// <summary>
        /// Sets the message class and stores the activity id through TaskCalendarEventAdapter, but
        /// only when the activity has an id. Errors are logged and swallowed, so a failed link
        /// never fails the item.
        /// </summary>
        private void LinkAppointment(ActivityDetails detail, Outlook.AppointmentItem appoitment)
        {
            try
            {
                if (detail.Activity.Id.IsNotEmptyId())
                {
                    appoitment.MessageClass = _productInfo.TaskCalendarEventMessageClass;

                    var adapter = new TaskCalendarEventAdapter(appoitment)
                    {
                        TaskId = detail.Activity.Id.ToId()
                    };

                    adapter.Save();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error while update appoitment");
            }
        }

        /// <summary>
        /// Returns true only when it inserts a time entry. That requires posting to be enabled, the
        /// event to have started when the occurred-only option is set, a single-day meeting and
        /// time tracking on the activity. An activity never gets a second entry for the same user.
        /// </summary>
        private static async Task<bool> CheckTimeEntries(ActivityDetails insert_act, User i_am, Outlook.AppointmentItem appoitment, CalendarSyncSettings calendarSyncSettings)
        {
            if (!calendarSyncSettings.PostTimeEntries)
                return false;

            if (calendarSyncSettings.PostTimeEntriesOnlyForOccurredEvents && appoitment.Start > DateTime.Now)
                return false;

            if (!IsInDayMeeting(appoitment))
                return false;

            if (insert_act.HasTimeTracking)
            {
                var te = (await insert_act.TimeLogs.All()).Where(x => x.UserId == i_am.Id.ToId()).FirstOrDefault();

                if (te == null)
                {
                    // The duration is in hours from GetAppoitmentDuration, and the appointment's
                    // location becomes the entry description.
                    te = new TimeEntry
                    {
                        Billable = true,
                        Duration = GetAppoitmentDuration(appoitment),
                        UserId = i_am.Id.ToId(),
                        EntryDate = appoitment.Start,
                        Description = appoitment.Location
                    };

                    await insert_act.TimeLogs.Insert(te);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the appointment onto the activity in memory and returns whether any compared
        /// field changed. Saving is left to the caller.
        /// </summary>
        private async Task<bool> FillActivityFromAppoitment(IConnection con, ActivityDetails act_details, Outlook.AppointmentItem appoitment, int assigne_count)
        {
            var act = act_details.Activity;
            var changed = false;
            // The name is the subject, or the "[Empty Subject]" placeholder, followed by the hash
            // suffix, such as "Standup [UID:7]" when the appointment has no global id. The suffix
            // is how SyncInternal finds the activity again.
            var appoitmentHash = (appoitment.Subject.ReplaceNullOrEmpty("[Empty Subject]") + " " + GetAppoitmentHash(appoitment, act_details.AccountInfo.CurrentUser));

            if (act.Name != appoitmentHash || act.StartDate != appoitment.Start || act.Description != appoitment.Body)
            {
                act.Name = appoitmentHash;
                act.StartDate = appoitment.Start;
                act.Description = appoitment.Body;
                changed = true;
            }

            // An all-day event ends at the midnight after its last day. Subtracting one minute
            // moves EndDate to 23:59 of that last day.
            var desiredEndDate = (appoitment.AllDayEvent ? appoitment.End.AddMinutes(-1) : appoitment.End);

            if (act.EndDate != desiredEndDate)
            {
                act.EndDate = desiredEndDate;
                changed = true;
            }

            // Progress is 100 once the appointment has ended and 0 otherwise. An ended appointment
            // whose current status is not treated as completed is moved to the default closed
            // status, if one exists.
            var isOver = appoitment.End <= DateTime.Now;
            var progress = isOver ? 100 : 0;

            if (act.Progress != progress)
            {
                act.Progress = progress;
                changed = true;
            }

            if (isOver)
            {
                var st = act_details.AvailableTaskStatuses.SingleOrDefault(x => x.Id == act.TaskStatusId);

                if (st != null && !st.TreatAsCompleted)
                {
                    var completeSt = await con.AccountInfo.DefaultClosedTaskStatus(act.TaskTypeId, act.WorkflowId);

                    if (completeSt != null)
                    {
                        act.TaskStatusId = completeSt.Id;
                        act.TaskStatusName = completeSt.Name;
                    }
                }
            }

            // The priority is taken from a predefined list, using the priority mapped from the
            // Outlook importance.
            var new_prty = await con.Ui.InlineEditData.GetFromPredefined(Ui.TaskItemInlineChangesObserver.ImportanceToPriority(appoitment.Importance));

            if (act.PriorityId != new_prty.Id)
            {
                act.PriorityId = new_prty.Id;
                changed = true;
            }

            //fix time & assignees for 1 day only events
            if (IsInDayMeeting(appoitment))
            {
                // Hours scale with the number of assignees. A 90-minute meeting with 2 assignees
                // gives 1.5 × 2 = 3 estimated hours.
                var dur = GetAppoitmentDuration(appoitment) * assigne_count;

                if (act.EstimatedHours != dur || act.HoursLeft != dur)
                {
                    act.EstimatedHours = act.HoursLeft = dur;
                    changed = true;
                }
            }

            //fix appoitment StartTime & EndTime custom fields
            // CF StartTime
            var startTimeField = act.CustomFields?.FirstOrDefault(x => string.Equals(x.DisplayName, _productInfo.StartTimeCustomFieldName, StringComparison.OrdinalIgnoreCase));

            // String-typed custom fields whose display name matches the configured name get the
            // time as "HH:mm", and any match counts as a change.
            if (startTimeField != null && startTimeField.FieldTypeEnum == FieldType.String)
            {
                startTimeField.Values = new List<string>() { appoitment.Start.ToString("HH:mm", CultureInfo.InvariantCulture) };
                changed = true;
            }

            // CF EndTime
            var endTimeField = act.CustomFields?.FirstOrDefault(x => string.Equals(x.DisplayName, _productInfo.EndTimeCustomFieldName, StringComparison.OrdinalIgnoreCase));

            if (endTimeField != null && endTimeField.FieldTypeEnum == FieldType.String)
            {
                endTimeField.Values = new List<string>() { appoitment.End.ToString("HH:mm", CultureInfo.InvariantCulture) };
                changed = true;
            }

            return changed;
        }

        private static decimal GetAppoitmentDuration(Outlook.AppointmentItem appoitment)
        {
            // Duration is in minutes. Converting to hours and rounding to 2 places turns 50
            // minutes into 0.83.
            return Math.Round((decimal)appoitment.Duration / 60, 2);
        }

        private static string GetAppoitmentHash(Outlook.AppointmentItem item, User currentUser)
        {
            // With a global id, the suffix is the hex of that id string's hash code. Without one,
            // every such appointment shares the same "[UID:<user id>]" suffix for a given user.
            return item.GlobalAppointmentID == null ? $"[UID:{currentUser.Id}]" : string.Format("[{0:X}]", item.GlobalAppointmentID.GetHashCode());
        }

        // Check user is in meeting as recipient
        // Checking by account as recipient's name can differ
        private bool IsUserRecipient(User user, Outlook.Recipient recipient)
        {
            // The address is compared first, and for Exchange entry types the primary SMTP address
            // as well. Any exception here is swallowed and matching falls through to the name
            // comparison.
            if (recipient.AddressEntry != null)
            {
                try
                {
                    if (string.Equals(recipient.AddressEntry.Address, user.EMail, StringComparison.InvariantCultureIgnoreCase))
                        return true;

                    if (recipient.AddressEntry.AddressEntryUserType.ToString().StartsWith("olExchange"))
                    {
                        if (string.Equals(recipient.AddressEntry.GetExchangeUser()?.PrimarySmtpAddress, user.EMail, StringComparison.InvariantCultureIgnoreCase))
                            return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            // Names are split on spaces and commas, so "B, A" and "A B" both become the tokens A
            // and B.
            var recipientName = recipient.Name.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(x => x).ToList();
            var userName = user.Name.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(x => x).ToList();

            // This is true when every recipient token appears in the user's name. A recipient name
            // with no tokens therefore matches any user.
            return !recipientName.Except(userName).Any();
        }

        //Check item exists between two days. Not multi-day
        private static bool IsInDayMeeting(Outlook.AppointmentItem appoitment)
        {
            // The difference between two calendar dates is a whole number of days, so this is true
            // only when start and end fall on the same date. An all-day event ending at the next
            // midnight gives 24 hours and returns false.
            return (appoitment.End.Date - appoitment.Start.Date).TotalHours < 12;
        }
    }
}
