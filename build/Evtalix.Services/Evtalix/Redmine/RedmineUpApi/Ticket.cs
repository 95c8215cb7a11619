using Newtonsoft.Json;
using Redmine.Net.Api.Types;
using System.Xml.Serialization;

namespace Evtalix.Redmine.RedmineUpApi
{
    /// <summary>
    /// https://demo.easyredmine.com/easy_knowledgebase?atomId=2397#z2059583
    /// 
    /// Внимание: модели созданные для сериализации/десериализации javascrip объектов для использования 
    /// должны отличаться от .net моделей использующихся для взаимодействия с redmine.
    /// </summary>
    [JsonObject("ticket"), XmlRoot("ticket", Namespace = "")]
    public class Ticket
    {
        /// <summary>
        /// Создание issue в Redmine
        /// </summary>
        [JsonProperty("issue"), XmlElement("issue")]
        public Issue Issue { get; set; }

        /// <summary>
        /// Обратная связь по созданному issue в Redmine
        /// </summary>
        [JsonProperty("contact"), XmlElement("contact")]
        public Contact Contact { get; set; }
    }

    /// <summary>
    /// Для заполнения контакта в Redmine
    /// </summary>
    [JsonObject("contact"), XmlRoot("contact", Namespace = "")]
    public class Contact
    {
        /// <summary>
        /// Обязательное поле
        /// </summary>
        [JsonProperty("email"), XmlElement("email")]
        public string Email { get; set; }

        /// <summary>
        /// Обязательное поле
        /// </summary>
        [JsonProperty("first_name"), XmlElement("first_name")]
        public string FirstName { get; set; }

        /// <summary>
        /// Optional, unlike email and first name.
        /// </summary>
        [JsonProperty("last_name"), XmlElement("last_name")]
        public string LastName { get; set; }

        [JsonProperty("middle_name"), XmlElement("middle_name")]
        public string MiddleName { get; set; }
    }
}
