/*
 * Generic event that carries a single settable Value of type T on top of EventBase.
 */
using Evtalix.Framework.Events;

namespace Evtalix.Framework.Settings
{
    public class SettingEvent<T> : EventBase, ISettingEvent<T>
    {
        public T Value { get; set; }
    }
}
