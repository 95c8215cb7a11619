/*
 * Event with no members, so handlers can react to its type alone.
 */
using Evtalix.Framework.Events;

namespace Evtalix.Office.Outlook.Events
{
    public class ResetStoreRequest : EventBase
    {
    }
}
