/*
 * Mirrors activities into the Outlook calendar as appointments, marked with the task-calendar
 * message class. Map copies the name, dates and description. It then applies optional start and
 * end times taken from custom fields, and writes a warning into the description when a time can't
 * be parsed. An update whose activity has lost either date becomes a delete. Recipients are
 * resolved before each save.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Framework.Extensions;
using Evtalix.Model;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Services;
using NLog;
using Task = System.Threading.Tasks.Task;
using Evtalix.Framework;

namespace Evtalix.Office.Outlook.Repositories
{
    public class TaskCalendarRepository : OutlookRepositoryBase<Activity, ITaskCalendarEventAdapter>,
        ITaskCalendarRepository
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly Framework.Licensing.IProductInfo _info;

        public TaskCalendarRepository(OutlookConnection outlookConnection, Framework.Licensing.IProductInfo info)
            : base(outlookConnection)
        {
            _info = info;
            Logger.Trace($"Initialized.");
        }

        public override string MessageClass => _info.TaskCalendarEventMessageClass;

        protected override ITaskCalendarEventAdapter CreateAdapter(object item)
        {
            // Ordinary calendar events also live in the Calendar folder, so only appointments
            // carrying the task-calendar message class get an adapter here and all others yield
            // null.
            if (item is Microsoft.Office.Interop.Outlook.AppointmentItem oli &&
                oli.MessageClass == _info.TaskCalendarEventMessageClass) return new TaskCalendarEventAdapter(oli);
            return null;
        }

        protected override Task<List<object>> CreateItems(Activity entity)
        {
            var parent = _outlookConnection.Store.RootFolder.Calendar;
            var item = _outlookConnection.Store.CreateItem<Microsoft.Office.Interop.Outlook.AppointmentItem>(parent,
                _info.TaskCalendarEventMessageClass);
            // ToList<object> widens the list to the List<object> type the override must return.
            return Task.FromResult(new[] { item }.ToList<object>());
        }

        protected override IEnumerable<IFolder> EnumerateFolders()
        {
            return _outlookConnection.Store.RootFolder.Calendar.TraverseFolder();
        }

        protected override string GetFieldIdName()
        {
            return TaskCalendarEventAdapter.PropertyID;
        }

        protected override void Map(Activity entity, ITaskCalendarEventAdapter adapter)
        {
            adapter.TaskId = entity.Id.ToId();
            adapter.Name = entity.Name;
            // The description starts empty, so parse warnings can be placed ahead of the
            // activity's own text.
            adapter.Description = string.Empty;
            adapter.StartDate = entity.StartDate;

            // If the end is earlier than the start, it becomes midnight after the start day. For
            // example, a start of 10:00 on day D with an end on day D-1 gives an end of day D+1 at
            // 00:00. If either date is null, the comparison is false and EndDate is used
            // unchanged.
            var endDate = entity.EndDate < entity.StartDate ? entity.StartDate?.Date.AddDays(1) : entity.EndDate;
            adapter.EndDate = endDate;

            // This stays true only when neither time field produced a value or a parse error.
            var allDay = true;
            var hasErrors = false;
            if (entity.StartDate != null)
                ParseAndSetCustomField(entity, _info.StartTimeCustomFieldName, time =>
                {
                    // For example, a field value of "9.30" on a start date gives that date at
                    // 09:30.
                    adapter.StartDate = entity.StartDate.Value.Date.Add(time);
                    allDay = false;
                }, pair =>
                {
                    adapter.Description +=
                        string.Format("!!! Warning: The activity Start Time is in incorrect format. Field value is: {0}\n",
                            pair.Values?.FirstOrDefault());
                    allDay = false;
                    hasErrors = true;

                    // Setting this back to the date just in case, otherwise it would show the incorrect time here
                    adapter.StartDate = entity.StartDate.Value.Date;
                });

            // The end time is added to the adjusted endDate, not to entity.EndDate, so a corrected
            // end day keeps the new date.
            if (entity.EndDate != null)
                ParseAndSetCustomField(entity, _info.EndTimeCustomFieldName, time =>
                {
                    adapter.EndDate = endDate.Value.Date.Add(time);
                    allDay = false;
                }, pair =>
                {
                    adapter.Description +=
                        string.Format("!!! Warning: The activity End Time is in incorrect format. Field value is: {0}\n",
                            pair.Values?.FirstOrDefault());
                    // The fallback adds 23:59 to endDate as it stands, which gives 23:59 on the
                    // end day when endDate is at midnight.
                    allDay = false;
                    hasErrors = true;

                    // Setting this forward to 23:59 to include all the day just in case
                    adapter.EndDate = endDate.Value.AddHours(23).AddMinutes(59);
                });

            // A blank line separates any warnings from the activity description that follows.
            if (hasErrors) adapter.Description += "\n";

            adapter.Description += entity.Description.RemoveHtml();

            adapter.AllDayEvent = allDay;

            // With null assignees, IsMeeting and Assignees are left untouched. Otherwise, for
            // example, ["x","y"] gives a meeting with Assignees "x; y;".
            if (entity.Assignees != null)
            {
                adapter.IsMeeting = entity.Assignees.Count > 1;
                adapter.Assignees = string.Join(" ", entity.Assignees.Select(a => a + ";"));
            }
        }

        /// <summary>
        /// Delete's task is returned as the update's result, so callers awaiting the update wait
        /// for the removal.
        /// </summary>
        protected override Task UpdateInternal(Activity entity)
        {
            // If start or end dates are cleared then the Calendar task should be removed
            if (!entity.EndDate.HasValue || !entity.StartDate.HasValue)
                return Delete(entity.Id.ToId());

            return base.UpdateInternal(entity);
        }

        /// <summary>
        /// Only the first custom field with a matching display name and its first value are used. A
        /// missing field or an empty value calls neither callback.
        /// </summary>
        private static void ParseAndSetCustomField(Activity entity, string timeFieldName,
            System.Action<System.TimeSpan> set, System.Action<CustomField> parseError)
        {
            var pair = entity.CustomFields?.FirstOrDefault(x => x.DisplayName == timeFieldName);
            var timeText = pair?.Values?.FirstOrDefault();
            if (!string.IsNullOrEmpty(timeText))
            {
                //Sometimes a human enters a time in a wrong format, e.g. hh.mm or hh:mm.ss
                var text = timeText.Replace('.', ':').Replace('\'', ':'); //to unify the format
                // Dots and apostrophes become colons first, so "9.30" is parsed with the invariant
                // culture as "9:30", which is 9 hours 30 minutes.
                if (System.TimeSpan.TryParse(text, System.Globalization.CultureInfo.InvariantCulture, out var time))
                    set(time);
                else
                {
                    // The error callback gets the whole field, so its warning can quote the raw
                    // value. The log shows the text after the character replacement.
                    parseError(pair);
                    Logger.Warn("Can't parse {1} from string '{0}'. Activity: {2}", text, timeFieldName,
                        entity);
                }
            }
        }

        protected override void SaveItem(ITaskCalendarEventAdapter item)
        {
            // Every recipient is resolved before the base save, so the assignee names set in Map
            // are stored as resolved recipients.
            foreach (var recipient in item.Recipients) recipient.Resolve();
            base.SaveItem(item);
        }
    }
}
