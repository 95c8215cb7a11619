/*
 * Wraps a single Upload under the JSON key upload.
 */
using Newtonsoft.Json;

namespace Evtalix.Redmine.ClientModel
{
    public class Uploads
    {
        [JsonProperty("upload")]
        public Upload FileUpload { get; set; }
    }
}
