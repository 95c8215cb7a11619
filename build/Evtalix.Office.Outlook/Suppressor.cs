/*
 * Tracks which keys are currently marked as suppressed, so other code can ask whether a key is
 * inside an open suppression region. SuppressFor adds the key to a locked list and returns a
 * disposable region; disposing that region removes the key again. IsSuppressedFor checks the same
 * list under the same lock. The non-generic Suppressor only holds shared named instances for
 * separate kinds of keys.
 */
using System;
using System.Collections.Generic;
using NLog;
using IDisposable = System.IDisposable;

namespace Evtalix.Office.Outlook
{
    public class Suppressor : Suppressor<int>
    {
        #region Static Members

        public static readonly Suppressor<int> Global = new Suppressor<int>();
        public static readonly Suppressor<int> InlineEdit = new Suppressor<int>();
        public static readonly Suppressor<string> FolderProtection = new Suppressor<string>();
        public static readonly Suppressor<object> UnReadSuppressor = new Suppressor<object>();

        #endregion
    }

    public class Suppressor<T>
    {
        private static readonly Logger _logger = LogManager.GetLogger("Suppressor");

        /// <summary>
        /// A list rather than a set, so the same key can be added several times. Each Exit removes
        /// one occurrence, so nested regions for one key keep it suppressed until every one of them
        /// is disposed.
        /// </summary>
        private readonly List<T> _refs = new List<T>();
        
        private readonly object _syncRoot = new object();

        /// <summary>
        /// If Enter throws, the failure is only traced and a region is still returned, so a
        /// caller's using block always has something to dispose.
        /// </summary>
        public SuppressRegion<T> SuppressFor(T entry)
        {
            try
            {
                Enter(entry);
                return new SuppressRegion<T>(this, entry);
            }
            catch (Exception ex)
            {
                _logger.Trace(ex, "An exception when suppressing an object. ");
                return new SuppressRegion<T>(this, entry);
            }
        }

        public bool IsSuppressedFor(T entry)
        {
            lock (_syncRoot)
            {
                return _refs.Contains(entry);
            }
        }

        private void Enter(T entryId)
        {
            lock (_syncRoot)
            {
                _refs.Add(entryId);
            }
           
        }

        private void Exit(T entryId)
        {
            lock (_syncRoot)
            {
                _refs.Remove(entryId);
            }
        }

        public class SuppressRegion<T1> : IDisposable
        {
            private readonly Suppressor<T1> _suppressor;

            private T1 _item;

            public SuppressRegion(Suppressor<T1> suppressor, T1 item)
            {
                _suppressor = suppressor;
                _item = item;
            }

            public T1 Item => _item;

            public void Dispose()
            {
                _suppressor.Exit(_item);
                _item = default(T1);
            }
        }
    }
}
