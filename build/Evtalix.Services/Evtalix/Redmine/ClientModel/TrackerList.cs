/*
 * Unwraps the trackers array of a response into Tracker records.
 */
using System.Collections.Generic;

namespace Evtalix.Redmine.ClientModel
{
    public class TrackerList
    {
        [Newtonsoft.Json.JsonProperty("trackers")]
        public List<Tracker> Trackers { get; set; }
    }
}
