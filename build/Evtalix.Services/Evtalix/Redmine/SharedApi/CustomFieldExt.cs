/*
 * Maps one custom_field element into an object through XmlSerializer; SharedApiClient reads the
 * list document and deserializes each child element into this type. The empty namespace on XmlRoot
 * lets the element match when the XML carries no namespace. Possible values, trackers, roles and
 * projects each come from a wrapper element holding repeated child elements.
 */
using Redmine.Net.Api.Types;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evtalix.Redmine.SharedApi
{
    [XmlRoot("custom_field", Namespace = "")]
    public class CustomFieldExt
    {
        [XmlElement("is_for_all")]
        public bool IsForAllProjects { get; set; }

        [XmlElement("id")]
        public int Id { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("customized_type")]
        public string CustomizedType { get; set; }

        [XmlElement("field_format")]
        public string FieldFormat { get; set; }

        [XmlElement("regexp")]
        public string Regexp { get; set; }

        /// <summary>
        /// Kept as strings, so an empty length element deserializes without a number parse.
        /// </summary>
        [XmlElement("min_length")]
        public string MinLength { get; set; }

        [XmlElement("max_length")]
        public string MaxLength { get; set; }

        [XmlElement("is_required")]
        public bool IsRequired { get; set; }

        [XmlElement("is_filter")]
        public bool IsFilter { get; set; }

        [XmlElement("searchable")]
        public bool Searchable { get; set; }

        [XmlElement("multiple")]
        public bool Multiple { get; set; }

        [XmlElement("default_value")]
        public string DefaultValue { get; set; }

        [XmlElement("visible")]
        public bool Visible { get; set; }

        /// <summary>
        /// Each possible_value child becomes a CustomFieldPossibleValueLabel, which adds a label to
        /// the library's value type.
        /// </summary>
        [XmlArray("possible_values")]
        [XmlArrayItem("possible_value")]
        public List<CustomFieldPossibleValueLabel> PossibleValues { get; set; }

        [XmlArray("trackers")]
        [XmlArrayItem("tracker")]
        public List<TrackerCustomField> Trackers { get; set; }
        
        [XmlArray("roles")]
        [XmlArrayItem("role")]
        public List<CustomFieldRole> Roles { get; set; }

        [XmlArray("projects")]
        [XmlArrayItem("project")]
        public List<IdentifiableName> Projects { get; set; }
    }
}
