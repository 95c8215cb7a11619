/*
 * Maps the office XML root element, reading only its sn element.
 */
using System.Xml.Serialization;

namespace Evtalix.Redmine.SharedApi
{
    [XmlRoot("outlook", Namespace = "")]
    public class RedmineOffice
    {
        [XmlElement("sn")]
        public string SerialNumber { get; set; }
    }
}
