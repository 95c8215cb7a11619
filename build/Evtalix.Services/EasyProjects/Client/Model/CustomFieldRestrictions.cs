/*
 * Data contract pairing a custom field id with an optional portfolio id, serialized with an empty
 * XML namespace.
 */
using System.Runtime.Serialization;

namespace Evtalix.Services.EasyProjects.Client.Model
{
    [DataContract(Namespace = "")]
    class CustomFieldRestrictions
    {
        [DataMember]
        public int FieldID { get; set; }

        [DataMember]
        public int? PortfolioID { get; set; }
    }
}
