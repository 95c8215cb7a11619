using System;

using Evtalix.Framework;

using SQLite;

namespace Evtalix.TimeTracker.Ui.Model 
{
    /// <summary>
    /// Describes a TimeTracker user. This data model separates email address from Exchange unique user id from human readable name.
    /// </summary>
    [Table("User")]
    public class TimeTrackerUserModel : NotifyObjectBase
    {
        /// <summary>
        /// mEmail backs SyncSourcePath; no property named Email exists on this model.
        /// </summary>
        private int _userId;
        private Guid mUserGuid;
        private string mId;
        private string mName;
        private DateTime mLastUpdated;
        private string mEmail;

        public TimeTrackerUserModel()
        {
        }

        /// <summary>
        /// AutoIncrement Id. Must be named "Id" or PrimaryKey attribute must be on on this element. See https://github.com/praeclarum/sqlite-net/wiki/Getting-Started
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int UserId
        {
            get { return _userId; }
            set
            {
                if (_userId == value)
                    return;

                _userId = value;
                NotifyOfPropertyChange("UserId");
                // Id is kept as the string form of UserId, so after an insert assigns key 42, Id
                // becomes "42". Changing UserId alone is enough to refresh both.
                this.Id = value.ToString();
            }
        }

        /// <summary>
        /// Exchange Global unique ID
        /// </summary>
        public Guid UserGuid
        {
            get { return mUserGuid; }
            set
            {
                if (mUserGuid == value)
                    return;
                mUserGuid = value;
                NotifyOfPropertyChange("UserGuid");
            }
        }

        /// <summary>
        /// UID, used by Entry model
        /// </summary>
        public string Id
        {
            get { return mId; }
            set
            {
                if (string.Equals(mId, value, StringComparison.Ordinal)) return;
                mId = value;
                NotifyOfPropertyChange("Id");
            }
        }

        /// <summary>
        /// Friendly name, can be multiple last names with comma and space (last name, last name, ...) plus first name.
        /// Last initial is optional.
        /// </summary>
        public string Name
        {
            get { return mName; }
            set
            {
                if (string.Equals(mName, value, StringComparison.Ordinal)) return;
                mName = value;
                NotifyOfPropertyChange("Name");
            }
        }

        /// <summary>
        /// Update when record is first pulled from Exchange directory -- used for synchronizing stale entries?
        /// </summary>
        public DateTime LastUpdated
        {
            get { return mLastUpdated; }
            set
            {
                // DateTime.Equals compares ticks only, so two values at the same instant but with
                // a different Kind count as equal and raise no notification.
                if (DateTime.Equals(mLastUpdated, value)) return;
                mLastUpdated = value;
                NotifyOfPropertyChange("LastUpdated");
            }
        }

        /// <summary>
        /// SMTP or Exchange address to open a file, or null if generated
        /// </summary>
        public string SyncSourcePath
        {
            get { return mEmail; }
            set
            {
                if (string.Equals(mEmail, value, StringComparison.Ordinal)) return;
                mEmail = value;
                NotifyOfPropertyChange("SyncSourcePath");
            }
        }
    }
}
