/*
 * Declares a contract that maps any item object to its EntryKey.
 */
#region Usings

using Evtalix.TimeSpent.Ui.Model;

#endregion

namespace Evtalix.TimeSpent.Ui
{
    public interface IEntryKeyProvider
    {
        EntryKey GetKeyFromItem(object item);
    }
}
