/*
 * Holds the add-in's sync options as bindable properties: four on/off switches, the time of the
 * last successful inbox sync, and the quick-sync interval. Every setter returns early when the new
 * value equals the current one. Otherwise it stores the value first and then raises a change
 * notification named after the property, so listeners read the new value.
 */
using System;
using Evtalix.Framework;

namespace Evtalix.Office.Outlook.Sync
{
    public class SyncSettings : NotifyObjectBase
    {
        private bool _isSyncCalendar;
        private bool _isSyncContacts;
        private bool _isSyncCustomers;
        private bool _isSyncInbox;
        private DateTime? _lastSuccessfullInboxSync;
        private TimeSpan _quickSyncEvery;

        public bool IsSyncCalendar
        {
            get { return _isSyncCalendar; }
            set
            {
                if (_isSyncCalendar == value) return;
                _isSyncCalendar = value;
                NotifyOfPropertyChange(nameof(IsSyncCalendar));
            }
        }

        public bool IsSyncContacts
        {
            get { return _isSyncContacts; }
            set
            {
                if (_isSyncContacts == value) return;
                _isSyncContacts = value;
                NotifyOfPropertyChange(nameof(IsSyncContacts));
            }
        }

        public bool IsSyncCustomers
        {
            get { return _isSyncCustomers; }
            set
            {
                if (_isSyncCustomers == value) return;
                _isSyncCustomers = value;
                NotifyOfPropertyChange(nameof(IsSyncCustomers));
            }
        }

        public bool IsSyncInbox
        {
            get { return _isSyncInbox; }
            set
            {
                if (_isSyncInbox == value) return;
                _isSyncInbox = value;
                NotifyOfPropertyChange(nameof(IsSyncInbox));
            }
        }

        public DateTime? LastSuccessfullInboxSync
        {
            get { return _lastSuccessfullInboxSync; }
            set
            {
                // The comparison reads through the getter. Nullable.Equals treats two nulls as
                // equal, so assigning null twice notifies only once.
                if (Nullable.Equals(LastSuccessfullInboxSync, value)) return;
                _lastSuccessfullInboxSync = value;
                NotifyOfPropertyChange(nameof(LastSuccessfullInboxSync));
            }
        }

        public TimeSpan QuickSyncEvery
        {
            get { return _quickSyncEvery; }
            set
            {
                // TimeSpan values are compared by duration, so assigning an equal interval raises
                // no notification.
                if (Equals(_quickSyncEvery, value)) return;
                _quickSyncEvery = value;
                NotifyOfPropertyChange(nameof(QuickSyncEvery));
            }
        }
    }
}
