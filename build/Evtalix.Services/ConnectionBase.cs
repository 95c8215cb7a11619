using System;
using System.Threading.Tasks;
using Evtalix.Framework.Settings;
using Evtalix.Model;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Services
{
    /// <summary>
    /// The base of the Easy Projects and Redmine connections: holds the settings and what
    /// Initialize fills in; Connect runs Initialize.
    /// </summary>
    public abstract class ConnectionBase : IConnection
    {
        protected ConnectionBase(ClientSettings settings)
        {
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public ClientSettings Settings { get; }

        public AccountInfo AccountInfo { get; protected set; }

        public ConnectionMetadata Metadata { get; protected set; }

        public CacheData Cache { get; protected set; }

        public UiData Ui { get; protected set; }

        public SyncData Sync { get; protected set; }

        /// <summary>
        /// Direct access to the server's entities for the connection's own integration tests.
        /// </summary>
        public TestsData Tests { get; protected set; }

        /// <summary>
        /// Which service answers at the given address.
        /// </summary>
        public abstract ServiceProviders GetServiceProvider(Uri addressUri);

        /// <summary>
        /// Signs in with Settings and sets AccountInfo, Metadata, Cache, Ui and Sync.
        /// </summary>
        protected abstract Task Initialize();

        public Task Connect()
        {
            return Initialize();
        }
    }
}
