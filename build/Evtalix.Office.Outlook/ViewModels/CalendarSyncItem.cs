/*
 * Links a folder entry ID to an integer project id and tracks the latest item modification time
 * seen for it. Every setter stores only changed values and then calls NotifyOfPropertyChange, so
 * assigning the same value twice raises at most one notification.
 */
using Evtalix.Framework;
using System;
using System.ComponentModel.DataAnnotations;

namespace Evtalix.Office.Outlook.ViewModels
{
    public class CalendarSyncItem : NotifyObjectBase
    {
        #region Fields
        private string _folderEntryID;
        private int _projectId;
        private DateTime? _lastItemModificationDate = null;
        #endregion


        #region Properties
        [Required]
        public string FolderEntryID
        {
            get
            {
                return _folderEntryID;
            }

            set
            {
                if (string.Equals(_folderEntryID, value, StringComparison.Ordinal)) { return; }

                _folderEntryID = value;
                NotifyOfPropertyChange(nameof(FolderEntryID));
            }
        }

        [Required]
        public int ProjectId
        {
            get
            {
                return _projectId;
            }

            set
            {
                if (_projectId == value) { return; }

                _projectId = value;
                NotifyOfPropertyChange(nameof(ProjectId));
            }
        }

        public DateTime? LastItemModificationDate
        {
            get
            {
                return _lastItemModificationDate;
            }
            set
            {
                // Nullable.Equals treats two nulls as equal and a null against a value as
                // different. Two DateTime values match when their ticks match, regardless of Kind.
                if (Nullable.Equals(LastItemModificationDate, value)) { return; }

                _lastItemModificationDate = value;
                NotifyOfPropertyChange(nameof(LastItemModificationDate));
            }
        }
        #endregion
    }
}
