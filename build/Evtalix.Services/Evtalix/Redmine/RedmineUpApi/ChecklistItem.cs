/*
 * Wraps one Checklist under the checklist key or element.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Evtalix.Redmine.RedmineUpApi
{
    public class ChecklistItem
    {
        [JsonProperty("checklist"), XmlElement("checklist")]
        public Checklist Item { get; set; }
    }
}
