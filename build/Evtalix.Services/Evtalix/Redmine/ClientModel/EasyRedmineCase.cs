/*
 * EasyRedmineQuery reuses Query unchanged, and EasyRedmineQueries pages such queries under the
 * easy_queries key.
 */
using Evtalix.Model;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evtalix.Redmine.ClientModel
{
    public class EasyRedmineQuery : Query
    {
    }

    public class EasyRedmineQueries : PagedList<EasyRedmineQuery>
    {
        [JsonProperty("easy_queries")]
        public override System.Collections.Generic.IList<EasyRedmineQuery> List { get; set; }
    }
}
