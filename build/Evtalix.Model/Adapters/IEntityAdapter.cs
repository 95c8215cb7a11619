using ReactiveUI;
using System;

namespace Evtalix.Model.Adapters
{
    /// <summary>
    /// Base contract for every synced entity: property change notification, disposal and remote
    /// operations.
    /// </summary>
    public interface IEntityAdapter : IReactiveNotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// ID of entity. Every entity should have ID to be used in synchronization.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// EntryID is much safer than Id, since Id for newly-created Item is 0.
        /// </summary>
        string EntryID { get; }

        /// <summary>
        /// Read state is settable by consumers, unlike Id and EntryID.
        /// </summary>
        bool UnRead { get; set; }

        /// <summary>
        /// Save entity to remote
        /// </summary>
        void Save();

        /// <summary>
        /// Open entity in Web browser
        /// </summary>
        void Display();

        /// <summary>
        /// Delete entity from remote
        /// </summary>
        void SafeDelete();
    }
}
