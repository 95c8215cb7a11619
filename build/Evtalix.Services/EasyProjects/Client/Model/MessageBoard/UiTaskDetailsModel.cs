/*
 * Wraps a task id in a nested object serialized as "request" with the JSON name Id, and carries
 * the message board returned for that task.
 */
using Newtonsoft.Json;

namespace Evtalix.Services.EasyProjects.Client.Model.MessageBoard
{
    public class UiTaskDetailsModel : IRequestVerificationTokenRequired
    {
        public class request
        {
            [JsonProperty("Id")]
            public int? TaskId { get; set; }
        }

        public MessageBoardModel MessageBoardModel { get; set; }
        

        [JsonProperty("request")]
        public request Request { get; } = new request();
    }
}
