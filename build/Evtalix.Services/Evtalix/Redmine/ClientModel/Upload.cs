/*
 * Identifier is a plain id-and-name pair, as Tracker.DefaultStatus uses it; Upload holds a token
 * together with the file name, content type and description that go with it.
 */
using Newtonsoft.Json;

namespace Evtalix.Redmine.ClientModel
{
    public class Identifier
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class Upload
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("filename")]
        public string FileName { get; set; }

        [JsonProperty("content_type")]
        public string ContentType { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
