/*
 * Adds a label element to the Redmine library's possible value for XML reading.
 */
using Redmine.Net.Api.Types;
using System.Xml.Serialization;

namespace Evtalix.Redmine.SharedApi
{
    [XmlRoot("possible_value")]
    public class CustomFieldPossibleValueLabel : CustomFieldPossibleValue
    {
        [XmlElement("label")]
        public string Label { get; set; }
    }
}
