/*
 * Marker event with no data; ShowSettingsEvent opens the settings window on it.
 */
using Evtalix.Framework.Events;

namespace Evtalix.Framework.Ui.Events
{
    public class OpenSettingsRequest : EventBase
    {
    }
}
