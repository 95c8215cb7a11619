using Newtonsoft.Json;

namespace Evtalix.Redmine.ClientModel
{
    /// <summary>
    /// Список не полных сведений о задачах ( issues )
    /// </summary>
    public class IssueNamesList : PagedList<IssueName>
    {
        /// <summary>
        /// Список не полных сведений о задачах ( issues )
        /// </summary>
        [JsonProperty("issues")]
        public override System.Collections.Generic.IList<IssueName> List { get; set; }
    }
}
