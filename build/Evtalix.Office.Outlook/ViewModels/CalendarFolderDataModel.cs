/*
 * Holds a calendar folder's display name, full path and entry ID as bindable properties. Each
 * setter returns early when the new value equals the current one, and otherwise stores it and
 * calls NotifyOfPropertyChange with the property name.
 */
using Evtalix.Framework;
using System;

namespace Evtalix.Office.Outlook.ViewModels
{
    public class CalendarFolderDataModel : NotifyObjectBase
    {
        #region Fields
        private string _name;
        private string _fullPath;
        private string _entryID;
        #endregion

        #region Properties
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // Ordinal comparison is case-sensitive, so "Work" replacing "work" counts as a
                // change, while two nulls count as equal and raise nothing.
                if (string.Equals(_name, value, StringComparison.Ordinal)) { return; }

                _name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public string FullPath
        {
            get
            {
                return _fullPath;
            }
            set
            {
                if (string.Equals(_fullPath, value, StringComparison.Ordinal)) { return; }

                _fullPath = value;
                NotifyOfPropertyChange(nameof(FullPath));
            }
        }

        public string EntryID
        {
            get
            {
                return _entryID;
            }
            set
            {
                if (string.Equals(_entryID, value, StringComparison.Ordinal)) { return; }

                _entryID = value;
                NotifyOfPropertyChange(nameof(EntryID));
            }
        }
        #endregion
    }
}
