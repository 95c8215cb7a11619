/*
 * One checklist entry of an issue, mapped for JSON and XML bodies with the same element names;
 * XmlRoot with an empty namespace keeps the XML root element unqualified.
 */
using Evtalix.Redmine.ClientModel;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Evtalix.Redmine.RedmineUpApi
{
    [JsonObject("checklist"), XmlRoot("checklist", Namespace = "")]
    public class Checklist
    {

        [JsonProperty("id"), XmlElement("id")]
        public int Id { get; set; }

        [JsonProperty("issue_id"), XmlElement("issue_id")]
        public int IssueId { get; set; }

        [JsonProperty("subject"), XmlElement("subject")]
        public string Subject { get; set; }

        [JsonProperty("is_done"), XmlElement("is_done")]
        public bool IsDone { get; set; }

        [JsonProperty("position"), XmlElement("position")]
        public int Position { get; set; }
    }
}
