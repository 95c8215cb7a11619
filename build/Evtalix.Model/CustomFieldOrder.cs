/*
 * Pairs a custom field id with its Order value.
 */
namespace Evtalix.Model
{
    public class CustomFieldOrder
    {
        public int FieldId { get; set; }
        public int Order { get; set; }
    }
}
