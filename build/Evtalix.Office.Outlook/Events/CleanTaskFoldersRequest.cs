/*
 * Empty request type with no members; unlike the other requests here, it does not derive from
 * EventBase.
 */
namespace Evtalix.Office.Outlook.Events
{
    public class CleanTaskFoldersRequest
    {
    }
}
