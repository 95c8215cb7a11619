/*
 * Declares a contract for opening the entry identified by an EntryKey.
 */
#region Usings

using Evtalix.TimeSpent.Ui.Model;

#endregion

namespace Evtalix.TimeSpent.Ui
{
    public interface IEntryService
    {
        void OpenEntry(EntryKey key);
    }
}
