/*
 * Status ids taken from attributes of an empty transition element, which the collection reader
 * deserializes directly.
 */
using System.Xml.Serialization;

namespace Evtalix.Redmine.SharedApi
{
    [XmlRoot("transition")]
    public class TaskStatusTransition
    {
        [XmlAttribute("old_status_id")]
        public int OldStatusId { get; set; }

        [XmlAttribute("new_status_id")]
        public int NewStatusId { get; set; }
    }
}
