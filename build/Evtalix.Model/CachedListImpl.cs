using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Framework;

namespace Evtalix.Model
{
    /// <summary>
    /// A list the connection reads from the service once and then answers from memory: the
    /// activity and project names of CacheData, the projects and tasks of QbData. The whole list
    /// comes from the first loader; an id not in it is asked of the second loader and kept.
    /// InvalidateCache drops what was read, so the next call reads again.
    /// </summary>
    public class CachedListImpl<T> where T : EntityRef
    {
        private readonly Func<Task<IList<T>>> _loadAll;
        private readonly Func<string, Task<T>> _loadById;
        private readonly object _sync = new object();
        private Task<IList<T>> _items;

        public CachedListImpl(Func<Task<IList<T>>> loadAll, Func<string, Task<T>> loadById)
        {
            _loadAll = loadAll ?? throw new ArgumentNullException(nameof(loadAll));
            _loadById = loadById;
        }

        private async Task<IList<T>> Items()
        {
            Task<IList<T>> items;
            lock (_sync)
            {
                items = _items ?? (_items = Load());
            }

            try
            {
                return await items;
            }
            catch
            {
                // A failed read is not kept: the next call asks the service again.
                lock (_sync)
                {
                    if (_items == items) _items = null;
                }
                throw;
            }
        }

        private async Task<IList<T>> Load()
        {
            return new List<T>(await _loadAll() ?? new List<T>());
        }

        private T[] Snapshot(IList<T> items)
        {
            lock (_sync)
            {
                return items.ToArray();
            }
        }

        public async Task<IList<T>> All()
        {
            return Snapshot(await Items()).ToList();
        }

        /// <summary>
        /// The items by their numeric id.
        /// </summary>
        public async Task<IDictionary<int, T>> ById()
        {
            var result = new Dictionary<int, T>();
            foreach (var item in Snapshot(await Items()))
                result[item.Id.ToIdSafe()] = item;
            return result;
        }

        /// <summary>
        /// Throws EntityNotFoundException when neither the list nor the service has the id.
        /// </summary>
        public async Task<T> GetById(string id)
        {
            var item = await TryGetById(id);
            if (item == null)
                throw new EntityNotFoundException($"{typeof(T).Name} #{id} not found.");
            return item;
        }

        /// <summary>
        /// Null when neither the list nor the service has the id.
        /// </summary>
        public async Task<T> TryGetById(string id)
        {
            if (id.IsEmptyId()) return null;

            var item = Snapshot(await Items()).FirstOrDefault(x => x.Id == id);
            if (item != null || _loadById == null) return item;

            try
            {
                item = await _loadById(id);
            }
            catch (EntityNotFoundException)
            {
                return null;
            }

            if (item != null) await AddVal(item);
            return item;
        }

        public Task<T> TryGetById(int id)
        {
            return TryGetById(id.ToIdString());
        }

        /// <summary>
        /// The first item with that name; parentNames, nearest first, also match the names of its
        /// parents in the list, to tell apart items of the same name. Null when none matches,
        /// unless throwIfNotFound.
        /// </summary>
        public async Task<T> GetByName(string name, bool throwIfNotFound = false, bool ignoreCase = false, params string[] parentNames)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var items = Snapshot(await Items());

            bool ParentsMatch(T item)
            {
                var current = item;
                foreach (var parentName in parentNames ?? new string[0])
                {
                    var parentId = (current as IHasParent)?.ParentId;
                    current = parentId.IsEmptyId() ? null : items.FirstOrDefault(x => x.Id == parentId);
                    if (current == null || !string.Equals(current.Name, parentName, comparison))
                        return false;
                }
                return true;
            }

            var found = items.FirstOrDefault(x => string.Equals(x.Name, name, comparison) && ParentsMatch(x));
            if (found == null && throwIfNotFound)
                throw new EntityNotFoundException($"{typeof(T).Name} '{name}' not found.");
            return found;
        }

        /// <summary>
        /// Puts the item in place of the one with its id, or adds it. A list not read yet stays
        /// unread: its first read will hold the item.
        /// </summary>
        public async System.Threading.Tasks.Task AddVal(T value)
        {
            if (value == null) return;

            Task<IList<T>> items;
            lock (_sync)
            {
                items = _items;
            }
            if (items == null) return;

            var list = await items;
            lock (_sync)
            {
                var index = -1;
                for (var i = 0; i < list.Count; i++)
                {
                    if (list[i].Id == value.Id) { index = i; break; }
                }
                if (index >= 0) list[index] = value;
                else list.Add(value);
            }
        }

        public System.Threading.Tasks.Task InvalidateCache()
        {
            lock (_sync)
            {
                _items = null;
            }
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
