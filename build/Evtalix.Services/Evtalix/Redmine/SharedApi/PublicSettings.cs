/*
 * Maps the anonymously read public settings: whether the shared API is enabled, and its version.
 */
using System.Xml.Serialization;

namespace Evtalix.Redmine.SharedApi
{
    [XmlRoot("settings", Namespace = "")]
    public class PublicSettings
    {
        [XmlElement("rest_api_enabled")]
        public bool ApiEnabled { get; set; }

        [XmlElement("plugin_version")]
        public string Version { get; set; }
    }
}
