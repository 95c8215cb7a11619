/*
 * Same shape as ChecklistItem: one Checklist under the checklist key or element.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Evtalix.Redmine.RedmineUpApi
{
    public class ChecklistItemRelated
    {
        [JsonProperty("checklist"), XmlElement("checklist")]
        public Checklist Item { get; set; }
    }
}
