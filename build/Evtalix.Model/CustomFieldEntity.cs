/*
 * Pairs a custom field entity id with its display name.
 */
namespace Evtalix.Model
{
    public class CustomFieldEntity
    {
        public int EntityId { get; set; }
        public string DisplayName { get; set; }
    }
}
