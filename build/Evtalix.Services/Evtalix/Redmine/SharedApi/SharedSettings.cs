/*
 * Maps the shared settings XML, which SharedApiClient fetches with credentials. When that fetch
 * fails it substitutes an empty instance, so any string here may be null.
 */
using System.Xml.Serialization;

namespace Evtalix.Redmine.SharedApi
{
    [XmlRoot("settings", Namespace = "")]
    public class SharedSettings
    {
        [XmlElement("text_formatting")]
        public string TextFormatting { get; set; }

        [XmlElement("gravatar_enabled")]
        public bool GravatarEnabled { get; set; }

        [XmlElement("gravatar_default")]
        public string GravatarDefault { get; set; }

        [XmlElement("version")]
        public string Version { get; set; }

        [XmlElement("environment")]
        public string Environment { get; set; }
    }
}
