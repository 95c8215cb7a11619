using System.Threading.Tasks;
using Evtalix.Framework.Settings;
using Evtalix.Model;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Services
{
    /// <summary>
    /// A connection to one service (Easy Projects or Redmine). Everything a screen or a sync
    /// service reads or changes on the server goes through the delegates of Sync and Ui, which
    /// Connect() sets; they are null before it.
    /// </summary>
    public interface IConnection
    {
        /// <summary>
        /// The settings this connection was built with (address, user, sign-in mode).
        /// </summary>
        ClientSettings Settings { get; }

        AccountInfo AccountInfo { get; }

        ConnectionMetadata Metadata { get; }

        CacheData Cache { get; }

        UiData Ui { get; }

        SyncData Sync { get; }

        /// <summary>
        /// Signs in and loads the account, the metadata, the caches and the delegates.
        /// </summary>
        Task Connect();
    }
}
