/*
 * Holds one time entry activity read from Redmine's JSON, with Newtonsoft mapping the id, name and
 * is_default keys onto these properties.
 */
using Newtonsoft.Json;

namespace Evtalix.Redmine.ClientModel
{
    /// <summary>
    /// One entry of enumerations/time_entry_activities.json.
    /// </summary>
    public class TimeEntryActivity
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("is_default")]
        public bool IsDefault { get; set; }
    }
}
