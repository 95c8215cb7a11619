using System;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using Evtalix.Framework.Settings;

namespace Evtalix.Services
{
    /// <summary>
    /// Hands out the connected connection of its lifetime scope (registered as Task&lt;IConnection&gt;).
    /// </summary>
    public interface IConnectionManager
    {
        Task<IConnection> GetConnection();
    }

    /// <summary>
    /// Builds the connection T in a scope of its own with the ClientSettings registered in the
    /// lifetime scope (a login test registers what was typed), else the saved ones, connects it
    /// once and hands out that connection until the saved ClientSettings change or a connect
    /// fails.
    /// </summary>
    public class ConnectionManager<T> : IConnectionManager, IHandle<SettingChanged<ClientSettings>>, IDisposable
        where T : IConnection
    {
        private readonly ILifetimeScope _scope;
        private readonly ISettingsProvider _settingsProvider;
        private readonly object _sync = new object();
        private Task<IConnection> _connection;
        private ILifetimeScope _connectionScope;

        public ConnectionManager(ILifetimeScope scope, ISettingsProvider settingsProvider)
        {
            _scope = scope;
            _settingsProvider = settingsProvider;
        }

        public Task<IConnection> GetConnection()
        {
            lock (_sync)
            {
                if (_connection == null || _connection.IsFaulted || _connection.IsCanceled)
                {
                    _connectionScope?.Dispose();
                    var settings = _scope.IsRegistered<ClientSettings>()
                        ? _scope.Resolve<ClientSettings>()
                        : _settingsProvider.LoadSettings<ClientSettings>();
                    _connectionScope = _scope.BeginLifetimeScope(b => b.RegisterInstance(settings));
                    _connection = Connect(_connectionScope.Resolve<T>());
                }

                return _connection;
            }
        }

        private static async Task<IConnection> Connect(T connection)
        {
            await connection.Connect();
            return connection;
        }

        public void Handle(SettingChanged<ClientSettings> message)
        {
            lock (_sync)
            {
                _connection = null;
            }
        }

        public void Dispose()
        {
            _connectionScope?.Dispose();
        }
    }
}
