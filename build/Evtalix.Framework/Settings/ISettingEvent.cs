/*
 * Carries one setting value of type T, readable and writable.
 */
namespace Evtalix.Framework.Settings
{
    public interface ISettingEvent<T>
    {
        T Value { get; set; }
    }
}
