/*
 * Pairs a custom field data type id with its display name.
 */
namespace Evtalix.Model
{
    public class CustomFieldDataType
    {
        public int FieldDataTypeId { get; set; }
        public string DisplayName { get; set; }
    }
}
