using SQLite;
using System;

using Evtalix.Framework;

namespace Evtalix.TimeTracker.Ui.Model 
{
    /// <summary>
    /// Describes how a time tracker entry was spend - amount of time and day spent
    /// </summary>
    [Table("TimeEntryLogs")]
    public class TimeEntryLogModel : NotifyObjectBase
    {
        /// <summary>
        /// Setting TimeTrackerEntryLogId also rewrites Id, so Id should not be assigned separately
        /// after a row is loaded.
        /// </summary>
        private int _timeTrackerEntryLogId;
        private string mId;
        private string mName;
        /// <summary>
        /// Nullable, so a log row may exist without an owning entry; such rows never match
        /// FindByTimeTrackerEntryId.
        /// </summary>
        private int? mTimeTrackerEntryId;
        private DateTime? mLogDate = null;
        private double mSpentMinutes;
        private TimeEntryLogStatus mStatus;

        public TimeEntryLogModel()
        {
            // Status starts as Unknown instead of the enum's default value, so a fresh log has a
            // defined state before it is saved.
            Status = TimeEntryLogStatus.Unknown;
        }

        /// <summary>
        /// Id serves as our AUTOINCREMENT and PRIMARY KEY SQLite column but is not used.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int TimeTrackerEntryLogId
        {
            get { return _timeTrackerEntryLogId; }
            set
            {
                if (_timeTrackerEntryLogId == value)
                    return;
                _timeTrackerEntryLogId = value;
                NotifyOfPropertyChange(nameof(TimeTrackerEntryLogId));
                Id = value.ToString();
            }
        }

        /// <summary>
        /// Id
        /// </summary>
        public string Id
        {
            get { return mId; }
            set
            {
                if (string.Equals(mId, value, StringComparison.Ordinal)) return;
                mId = value;
                NotifyOfPropertyChange(nameof(Id));
            }
        }

        /// <summary>
        /// Friendly name
        /// </summary>
        public string Name
        {
            get { return mName; }
            set
            {
                if (string.Equals(mName, value, StringComparison.Ordinal)) return;
                mName = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        /// <summary>
        /// SQLite private key to an associated timetracker entry
        /// </summary>
        public int? TimeTrackerEntryId
        {
            get { return mTimeTrackerEntryId; }
            set
            {
                if (mTimeTrackerEntryId == value)
                    return;
                mTimeTrackerEntryId = value;
                NotifyOfPropertyChange(nameof(TimeTrackerEntryId));
            }
        }

        public DateTime? LogDate
        {
            get { return mLogDate; }
            set
            {
                if (mLogDate == value)
                    return;
                mLogDate = value;
                NotifyOfPropertyChange(nameof(LogDate));
            }
        }

        /// <summary>
        /// Time spent in minutes to normalize spent time representation between Exchange appointments and tasks which use different time scales.
        /// </summary>
        public double SpentMinutes
        {
            get { return mSpentMinutes; }
            set
            {
                if (mSpentMinutes == value)
                    return;
                mSpentMinutes = value;
                // Duration is derived from SpentMinutes, so it is notified here too; 90.5 minutes
                // reads back as 01:30:30.
                NotifyOfPropertyChange(nameof(Duration));
                NotifyOfPropertyChange(nameof(SpentMinutes));
            }
        }

        /// <summary>
        /// Duration of time spent as a TimeSpan
        /// </summary>
        [Ignore]
        public TimeSpan Duration
        {
            get { return TimeSpan.FromMinutes(SpentMinutes); }
            // The setter never stores the value, so assigning Duration leaves SpentMinutes
            // unchanged; set SpentMinutes to change the duration.
            set
            {
                if (Duration == value)
                    return;
                NotifyOfPropertyChange(nameof(Duration));
            }
        }

        /// <summary>
        /// Status of entry
        /// </summary>
        public TimeEntryLogStatus Status
        {
            get { return mStatus; }
            set
            {
                if (mStatus == value)
                    return;
                mStatus = value;
                NotifyOfPropertyChange(nameof(Status));
            }
        }

        public override string ToString()
        {
            // A log with no owning entry prints an empty slot after the slash, and a null LogDate
            // prints as empty text.
            return $"#{TimeTrackerEntryLogId}/{TimeTrackerEntryId} {LogDate} {Duration} {Status}";
        }
    }
}
