/*
 * Pages checklist entries: the override renames the list to checklists, while limit, offset and
 * total_count come from PagedListBase.
 */
using Evtalix.Redmine.ClientModel;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evtalix.Redmine.RedmineUpApi
{
    public class ChecklistList : PagedList<Checklist>
    {
        [JsonProperty("checklists"), XmlElement("checklists")]
        public override IList<Checklist> List { get; set; }
    }

}
