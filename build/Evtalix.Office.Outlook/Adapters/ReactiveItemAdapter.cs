/*
 * Wraps an Outlook item so that its changes surface as property-change notifications raised by the
 * adapter. The constructor stores the item and subscribes three item events, keeping each delegate
 * in a field so the same instance can later be removed. Property and custom property changes are
 * re-raised under the name the item reports. EntryID, Saved and Save reach the item through
 * dynamic late binding. Unload from the item, or Dispose, detaches the handlers once and clears
 * the references.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Evtalix.Framework;
using Microsoft.Office.Interop.Outlook;
using NLog;

namespace Evtalix.Office.Outlook.Adapters
{
    public class ReactiveItemAdapter : NotifyObjectBase, IDisposable
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        
        private object _item;
        public object Item
        {
            get
            {
                return _item;
            }
            private set
            {
                // Setting the same item again raises nothing. A new item also raises EntryID and
                // Saved, since both are read from it.
                if (object.Equals(_item, value))
                {
                    return;
                }
                _item = value;
                NotifyOfPropertyChange(nameof(EntryID));
                NotifyOfPropertyChange(nameof(Saved));
                NotifyOfPropertyChange(nameof(Item));
            }
        }

        public ReactiveItemAdapter(ItemEvents_10_Event item)
        {
            // With a null item no events are subscribed, and EntryID, Saved and Save then fail at
            // run time because the dynamic call has no target.
            Item = item;
            // The item's own changes are raised as the adapter's (ItemPropertyChangedObservable_OnChange),
            // until it unloads or the adapter is disposed.
            if (item != null)
            {
                EventsItemWeakRef = item;
                // The handler is stored in a field inside the += so that the exact same delegate
                // is available for -= later.
                item.PropertyChange += _propertyChange = ItemPropertyChangedObservable_OnChange;
                item.CustomPropertyChange += _customPropertyChange = ItemPropertyChangedObservable_OnChange;
                item.Unload += _unload = onItemEventsOnUnload;
            }
        }
        
        public string EntryID
        {
            get
            {
                return (string)((dynamic)Item).EntryID;
            }
        }

        public bool Saved
        {
            get
            {
                return (bool)((dynamic)Item).Saved;
            }
        }

        public void Save()
        {
            ((dynamic)Item).Save();
        }
        
        ItemEvents_10_PropertyChangeEventHandler _propertyChange;
        ItemEvents_10_CustomPropertyChangeEventHandler _customPropertyChange;
        ItemEvents_10_UnloadEventHandler _unload;

        ItemEvents_10_Event EventsItemWeakRef;

        void onItemEventsOnUnload()
        {
            // This is null after the first run, so a second Unload, or a Dispose after Unload,
            // does nothing here.
            if (EventsItemWeakRef != null)
            {
                if (_propertyChange != null)
                {                    
                    // The interop's event interface adds and removes the connection point's
                    // handler itself.
                    EventsItemWeakRef.PropertyChange -= _propertyChange;
                    _propertyChange = null;
                }
                if (_customPropertyChange != null)
                {
                    EventsItemWeakRef.CustomPropertyChange -= _customPropertyChange;
                    _customPropertyChange = null;
                }
                if (_unload != null)
                {
                    EventsItemWeakRef.Unload -= _unload;
                    _unload = null;
                }
                EventsItemWeakRef = null;
            }
        }

        private void ItemPropertyChangedObservable_OnChange(string name)
        {
            try
            {
                // The name is whatever the item reports, such as "Subject", so it need not match a
                // property of this class. Exceptions from listeners are logged instead of being
                // passed back to the item's event source.
                NotifyOfPropertyChange(name);
            }
            catch(System.Exception ex)
            {
                _logger.Warn(ex, $"Exception occurred while handling item PropertyChanged event. Adapter: {this}");
            }
        }

        public virtual void Dispose()
        {
            if (null != Item)
            {
                // Handlers are detached first. Clearing Item then raises the EntryID, Saved and
                // Item notifications.
                onItemEventsOnUnload();
                Item = null;
            }
        }
    }
}
