using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// The CanExecuteChanged handlers of a command, held weakly so a command does not keep its
    /// bound controls alive, and hooked to CommandManager.RequerySuggested on request.
    /// </summary>
    internal static class CommandManagerHelper
    {
        /// <summary>
        /// Calls each handler still alive, dropping the collected ones.
        /// </summary>
        internal static void CallWeakReferenceHandlers(List<WeakReference> handlers)
        {
            if (handlers == null)
                return;

            handlers.RemoveAll(x => !x.IsAlive);
            foreach (var handler in handlers.Select(x => x.Target).OfType<EventHandler>().ToList())
            {
                handler(null, EventArgs.Empty);
            }
        }

        internal static void AddHandlersToRequerySuggested(List<WeakReference> handlers)
        {
            handlers?.Select(x => x.Target).OfType<EventHandler>().ToList().ForEach(x => CommandManager.RequerySuggested += x);
        }

        internal static void RemoveHandlersFromRequerySuggested(List<WeakReference> handlers)
        {
            handlers?.Select(x => x.Target).OfType<EventHandler>().ToList().ForEach(x => CommandManager.RequerySuggested -= x);
        }

        /// <summary>
        /// Adds handler, creating the list (of defaultListSize) on first use.
        /// </summary>
        internal static void AddWeakReferenceHandler(ref List<WeakReference> handlers, EventHandler handler, int defaultListSize)
        {
            if (handlers == null)
                handlers = new List<WeakReference>(defaultListSize);
            handlers.Add(new WeakReference(handler));
        }

        /// <summary>
        /// Removes handler and the handlers already collected.
        /// </summary>
        internal static void RemoveWeakReferenceHandler(List<WeakReference> handlers, EventHandler handler)
        {
            handlers?.RemoveAll(x => !x.IsAlive || Equals(x.Target, handler));
        }
    }
}
