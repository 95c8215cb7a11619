/*
 * Lists three entry kinds: mail items, task items and activities.
 */
namespace Evtalix.TimeSpent.Ui.Model
{
    public enum EntryType
    {
        MailItem,
        TaskItem,
        Activity
    }
}
