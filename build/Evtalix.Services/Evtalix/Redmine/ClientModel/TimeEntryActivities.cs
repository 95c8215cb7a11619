/*
 * Unwraps the time_entry_activities array of a response into TimeEntryActivity records.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Evtalix.Redmine.ClientModel
{
    public class TimeEntryActivities
    {
        [JsonProperty("time_entry_activities")]
        public List<TimeEntryActivity> Activities { get; set; }
    }
}
