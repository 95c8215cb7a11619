/*
 * Pairs a CustomField with its value, always held as a string.
 */
namespace Evtalix.Model
{
    public class CustomFieldValuePair
    {
        public CustomField Field { get; set; }
        public string Value { get; set; }
    }
}
