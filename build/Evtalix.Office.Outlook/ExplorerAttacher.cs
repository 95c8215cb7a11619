/*
 * Keeps, for each open Outlook explorer window, a list of IExplorerAttached components resolved
 * from the Autofac container, and forwards selection changes to them. Setup is lazy:
 * CheckIfInitialized runs once, either from the background dispatch queued by the constructor or
 * from the first lookup or selection event. It attaches every explorer already open and subscribes
 * to NewExplorer and ExplorerClosed. On close, each entry whose wrapper HashCode no longer matches
 * an open explorer is removed and its components are disposed. Lookups scan the dictionary with
 * Equals and return the first component of the requested type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Autofac;
using Microsoft.Office.Interop.Outlook;
using Evtalix.Framework;
using Evtalix.Office.Outlook.Extensions.ComCleanup;

namespace Evtalix.Office.Outlook
{
    public class ExplorerAttacher : IDisposable
    {
        #region fields
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly OlApplicationWrapper _olApplicationWrapper;
        private readonly IComponentContext _context;
        /// <summary>
        /// Set to true only inside _initLock after setup; it is read without the lock as the fast
        /// path of CheckIfInitialized.
        /// </summary>
        private bool isInitialized;
        private readonly ConcurrentDictionary<ExplorerWrapper, List<IExplorerAttached>> _explorers = new ConcurrentDictionary<ExplorerWrapper, List<IExplorerAttached>>();
        private readonly object _initLock = new object();
        #endregion

        public ExplorerAttacher(OlApplicationWrapper olApplicationWrapper, IComponentContext context)
        {
            _olApplicationWrapper = olApplicationWrapper;
            _context = context;
            // Subscribed before initialization is queued, so a selection event that arrives early
            // runs CheckIfInitialized itself through the handler.
            _olApplicationWrapper.ItemSelected += OlApplicationWrapperOnItemSelected;
            // Initialization is queued in the background; if any other member calls
            // CheckIfInitialized first, setup runs there instead, and the double check keeps it to
            // one run.
            _logger.DoInBackgroundApplicationDispatcher(CheckIfInitialized);
        }

        /// <summary>
        /// Item1 is the explorer whose selection changed and Item2 is the new selection; a null
        /// explorer sends the selection to the components of every explorer.
        /// </summary>
        private void OlApplicationWrapperOnItemSelected(object sender, Tuple<ExplorerWrapper, SelectionWrapper> tuple)
        {
            List<IExplorerAttached> attachs;
            CheckIfInitialized();
            if (tuple.Item1 != null)
            {
                var exlporerCachedRef = GetExplorerCachedRef(tuple.Item1); 
                attachs = exlporerCachedRef.HasValue
                        ? exlporerCachedRef.Value.Value
                        : null;
            }
            else
            {
                attachs = _explorers?.SelectMany(x => x.Value).ToList();
            }

            if (attachs != null)
            {
                // All components are notified in one background action, so an exception from one
                // component ends the loop for the ones after it in that call.
                _logger.DoAndHandleAsNonCriticalExceptionInBackground(() =>
                {
                    foreach (var attached in attachs)
                    {
                        attached.SelectionChanged(tuple.Item2);
                        _logger.Trace($"{tuple.Item1}/{attached} SelectionChanged({tuple.Item2.Items.Count} items) invoked.");
                    }
                });
            }
            else
            {
                // Reached when the explorer has no entry; GetExplorerCachedRef has already logged
                // a warning for the same case.
                _logger.Warn($"Explorer {tuple.Item1} not found in attached list ({_explorers.Count} items). ");
            }
        }

        private void CheckIfInitialized()
        {
            if (!isInitialized)
                lock (_initLock)
                    if (!isInitialized)
                    {
                        // Explorers that are already open are attached before the events are
                        // subscribed; explorers opened later go through the same Attach from
                        // NewExplorer.
                        foreach (Explorer explorer in _olApplicationWrapper.Explorers.Cast<Explorer>())
                        {
                            Attach(explorer.Wrap());
                        }
                        _olApplicationWrapper.NewExplorer += (s, wrapper) => Attach(wrapper);
                        _olApplicationWrapper.ExplorerClosed += CleanupExplorers;
                        isInitialized = true;
                        _logger.Trace($"Initialzed {_explorers.Count} explorers.");
                    }
        }

        /// <summary>
        /// The first time an explorer is seen, this resolves a new set of every IExplorerAttached
        /// registration and calls Attach on each one. For an explorer that already has an entry,
        /// the existing components get Attach again with the new wrapper and no new components are
        /// resolved. The result is a copied array, not the stored list.
        /// </summary>
        internal IEnumerable<IExplorerAttached> Attach(ExplorerWrapper explorer)
        {
            var attachedList = _explorers.AddOrUpdate
            (
                explorer
                , exp =>
                {
                    var lst = _context.Resolve<IEnumerable<IExplorerAttached>>().ToList();
                    foreach (var explorerAttached in lst)
                    {
                        explorerAttached.Attach(explorer);
                    }
                    return lst;
                }
                , (wrapper, list) => {
                    foreach (var explorerAttached in list)
                    {
                        explorerAttached.Attach(explorer);
                    } 
                    return list;
                }
            );
            _logger.Debug($"Explorer {explorer} attached ({attachedList.Count}).");
            return attachedList.ToArray();
        }

        /// <summary>
        /// Sweeps the dictionary against the explorers Outlook lists now. For example, if the open
        /// explorers have hash codes {A, B} and the keys have {A, B, C}, only C is removed and its
        /// components are disposed.
        /// </summary>
        private void CleanupExplorers(object sender, EventArgs args)
        {
            var foundCodes = _olApplicationWrapper.Explorers.ComLinq<Explorer>().Select(x => x.Wrap().HashCode).ToList();
            // Iterates over a copied snapshot because entries are removed from _explorers inside
            // the loop.
            foreach (var explorer in _explorers.ToList())
            {
                if (!foundCodes.Contains(explorer.Key.HashCode))
                {
                    // TryRemove fails when another sweep has already removed the same key; that
                    // case is only logged.
                    if (_explorers.TryRemove(explorer.Key, out var attachedList))
                    {
                        foreach (var attached in attachedList)
                        {
                            _logger.Debug($"Explorer {explorer.Key}:{attached} unattached.");
                            attached.Dispose();
                        }
                        _logger.Debug($"Explorer {explorer.Key} closed.");
                    }
                    else
                    {
                        _logger.Warn($"Explorer {explorer.Key} not found in attached list ({_explorers.Count} items). ");
                    }
                }
            }

        }

        public T GetActiveExplorerAttached<T>() where T : IExplorerAttached
        {
            return GetExplorerAttached<T>(_olApplicationWrapper.GetActiveExplorer().Wrap());
        }

        /// <summary>
        /// Returns default(T) when the explorer is null, has no entry, or has no component of type
        /// T.
        /// </summary>
        public T GetExplorerAttached<T>(ExplorerWrapper explorer) where T : IExplorerAttached
        {
            if (explorer == null)
            {
                return default(T);
            }
            CheckIfInitialized();
            var exlporerCachedRef = GetExplorerCachedRef(explorer);
            if (exlporerCachedRef.HasValue)
            {
                return exlporerCachedRef.Value.Value.OfType<T>().FirstOrDefault();
            }
            return default(T);
        }

        /// <summary>
        /// Scans every entry and compares it with Equals instead of using an indexed key lookup. It
        /// returns the whole pair, or null with a warning when nothing matches.
        /// </summary>
        private KeyValuePair<ExplorerWrapper, List<IExplorerAttached>>? GetExplorerCachedRef(ExplorerWrapper explorer)
        {
            if (explorer == null)
            {
                return null;
            }
            CheckIfInitialized();
            foreach (var kv in _explorers)
            {
                if (kv.Key.Equals(explorer))
                {
                    return kv;
                }
            }
            _logger.Warn($"Explorer {explorer} not found in attached list ({_explorers.Count} items). ");
            return null;
        }

        /// <summary>
        /// Reuses the close-time sweep, so only entries whose explorer Outlook no longer lists are
        /// removed and disposed.
        /// </summary>
        public void Dispose()
        {
            CleanupExplorers(this, EventArgs.Empty);
        }
    }
}
