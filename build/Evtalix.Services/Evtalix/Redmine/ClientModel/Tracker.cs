using Newtonsoft.Json;

namespace Evtalix.Redmine.ClientModel
{
    /// <summary>
    /// Id is long here, while Ref and Identifier use int.
    /// </summary>
    public class Tracker
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The status a new issue of this tracker starts in.
        /// </summary>
        [JsonProperty("default_status")]
        public Identifier DefaultStatus { get; set; }
    }
}
