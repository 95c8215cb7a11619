/*
 * Maps a Redmine user XML element, with root name "user" and no namespace, onto properties for the
 * XML serializer, including the API key and custom fields.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Evtalix.Redmine.SharedApi
{
    [XmlRoot("user", Namespace = "")]
    public class UserEx
    {
        [XmlElement("id")]
        public int Id { get; set; }

        [XmlElement("avatar_url")]
        public String AvatarUrl { get; set; }

        [XmlElement("login")]
        public string Login { get; set; }

        [XmlElement("password")]
        public string Password { get; set; }

        [XmlElement("firstname")]
        public string FirstName { get; set; }

        [XmlElement("lastname")]
        public string LastName { get; set; }

        [XmlElement("mail")]
        public string Email { get; set; }

        [XmlElement("api_key")]
        public string ApiKey { get; set; }

        /// <summary>
        /// Reads the custom_fields wrapper element, with each custom_field child becoming one
        /// CustomFieldExt entry.
        /// </summary>
        [XmlArray("custom_fields")]
        [XmlArrayItem("custom_field")]
        public List<CustomFieldExt> CustomFields { get; set; }
    }
}
