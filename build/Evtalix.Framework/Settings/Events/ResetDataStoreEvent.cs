/*
 * Marker event, typed on StorageSettings, adding no members to its SettingEvent base.
 */
using Evtalix.Framework.Settings.Meta;

namespace Evtalix.Framework.Settings.Events
{
    public class ResetDataStoreEvent : SettingEvent<StorageSettings> { }
}
