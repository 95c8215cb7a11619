/*
 * Gathers calendar sync options: a master switch, whether and when to post time entries, an age
 * cutoff in days for old events, and the list of CalendarSyncItem folder mappings. Each setter
 * compares against the current value and returns when it is unchanged; otherwise it stores the
 * value and calls NotifyOfPropertyChange with the property name.
 */
using Evtalix.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Evtalix.Office.Outlook.ViewModels
{
    public class CalendarSyncSettings : NotifyObjectBase
    {
        #region Fields
        private bool _enableSync = false;
        private bool _postTimeEntries;
        private bool _postTimeEntriesOnlyForOccuredEvents;
        private bool _doNotSyncOldEvents;
        private int _daysForOldEvents;
        /// <summary>
        /// Starts as an empty list rather than null, so readers can enumerate SyncFolders before
        /// anything assigns it.
        /// </summary>
        private List<CalendarSyncItem> _syncFolders = new List<CalendarSyncItem>();
        #endregion


        #region Properties
        [DefaultValue(false)]
        public bool EnableSync
        {
            get
            {
                return _enableSync;
            }

            set
            {
                if (_enableSync == value) { return; }

                _enableSync = value;
                NotifyOfPropertyChange(nameof(EnableSync));
            }
        }

        /// <summary>
        /// DefaultValue does not assign the field: _postTimeEntries, like the other flags below,
        /// starts false, and DaysForOldEvents starts at 0 until something sets them.
        /// </summary>
        [DefaultValue(true)]
        public bool PostTimeEntries
        {
            get
            {
                return _postTimeEntries;
            }
            set
            {
                if (_postTimeEntries == value) { return; }

                _postTimeEntries = value;
                NotifyOfPropertyChange(nameof(PostTimeEntries));
            }
        }

        [DefaultValue(true)]
        public bool PostTimeEntriesOnlyForOccurredEvents
        {
            get
            {
                return _postTimeEntriesOnlyForOccuredEvents;
            }

            set
            {
                if (_postTimeEntriesOnlyForOccuredEvents == value) { return; }

                _postTimeEntriesOnlyForOccuredEvents = value;
                NotifyOfPropertyChange(nameof(PostTimeEntriesOnlyForOccurredEvents));
            }
        }

        [DefaultValue(true)]
        public bool DoNotSyncOldEvents
        {
            get
            {
                return _doNotSyncOldEvents;
            }

            set
            {
                if (_doNotSyncOldEvents == value) { return; }

                _doNotSyncOldEvents = value;
                NotifyOfPropertyChange(nameof(DoNotSyncOldEvents));
            }
        }

        [DefaultValue(30)]
        public int DaysForOldEvents
        {
            get
            {
                return _daysForOldEvents;
            }
            set
            {
                if (_daysForOldEvents == value) { return; }
                _daysForOldEvents = value;
                NotifyOfPropertyChange(nameof(DaysForOldEvents));
            }
        }

        public List<CalendarSyncItem> SyncFolders
        {
            get
            {
                return _syncFolders;
            }

            set
            {
                // List<T> keeps reference equality, so only assigning a different list instance
                // notifies. Adding or removing items in the existing list raises no change for
                // SyncFolders, and assigning null when it is already null does nothing.
                if (System.Object.Equals(SyncFolders, value)) { return; }
                _syncFolders = value;
                NotifyOfPropertyChange(nameof(SyncFolders));
            }
        }
        #endregion
    }
}
