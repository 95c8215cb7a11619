using System.Collections.Concurrent;

namespace Evtalix.Framework
{
    /// <summary>
    /// Values of the running add-in kept by name for the whole process (written: the ribbon keeps
    /// the client settings' offline mode here as "OfflineMode").
    /// </summary>
    public class Cache
    {
        private static readonly Cache _the = new Cache();

        private readonly ConcurrentDictionary<string, object> _constants = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// The one cache of the process.
        /// </summary>
        public static Cache The() => _the;

        public void AddConstantToCache(string name, object value)
        {
            _constants[name] = value;
        }
    }
}
