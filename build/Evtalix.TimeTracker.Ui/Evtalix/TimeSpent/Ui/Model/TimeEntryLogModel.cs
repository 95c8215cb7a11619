/*
 * Maps one row of the SQLite "TimeEntryLogs" table, holding a log message, a date and minutes
 * spent, optionally linked to a time-spent entry through TimeSpentEntryId. Each property setter
 * returns early when the new value equals the stored one, so change notifications from EntityBase
 * fire only on real changes. The auto-increment key also serves as the base-class Id, which is
 * kept out of the table.
 */
#region using

using System;
using SQLite;
using Evtalix.Model;

#endregion

namespace Evtalix.TimeSpent.Ui.Model
{
    [Table("TimeEntryLogs")]
    public class TimeEntryLogModel : EntityBase
    {
        private int _timeSpentEntryLogId;
        private int? _timeSpentEntryId;
        private string _name;
        private string _message;
        private DateTime? _logDate;
        private double _spentMinutes;

        public TimeEntryLogModel()
        {
       
        }

        [PrimaryKey, AutoIncrement]
        public int TimeSpentEntryLogId
        {
            get { return this._timeSpentEntryLogId; }
            set
            {
                if (this._timeSpentEntryLogId == value)
                    return;

                this._timeSpentEntryLogId = value;
                // Id reads through to this key, so anything bound to Id is notified too.
                this.NotifyOfPropertyChange("Id");
                this.NotifyOfPropertyChange("TimeSpentEntryLogId");
            }
        }

        public int? TimeSpentEntryId
        {
            get { return this._timeSpentEntryId; }
            set
            {
                if (this._timeSpentEntryId == value)
                    return;

                this._timeSpentEntryId = value;
                this.NotifyOfPropertyChange("TimeSpentEntryId");
            }
        }

        /// <summary>
        /// Ignore keeps the computed Id out of the table's columns, so the key is stored once, as
        /// TimeSpentEntryLogId.
        /// </summary>
        [Ignore]
        public override int Id
        {
            get { return this.TimeSpentEntryLogId; }
        }

        public override String Name
        {
            get { return this._name; }
            set
            {

                // Ordinal comparison counts a case-only change such as "a" to "A" as different, so
                // it still notifies, while two nulls count as equal.
                if (String.Equals(this._name, value, StringComparison.Ordinal))
                    return;

                this._name = value;
                this.NotifyOfPropertyChange("Name");
            }
        }

        public string Message
        {
            get { return this._message; }
            set
            {
                if (String.Equals(this._message, value, StringComparison.Ordinal))
                    return;

                this._message = value;
                this.NotifyOfPropertyChange("Message");
            }
        }

        public DateTime? LogDate
        {
            get { return this._logDate; }
            set
            {
                // Nullable comparison: null to null is skipped, while null to a date, or one date
                // to another, notifies.
                if (this._logDate == value)
                    return;

                this._logDate = value;
                this.NotifyOfPropertyChange("LogDate");
            }
        }

        public double SpentMinutes
        {
            get { return this._spentMinutes; }
            set
            {
                // Exact double equality, so a change of any size, even rounding noise, raises a
                // notification.
                if (this._spentMinutes == value)
                    return;

                this._spentMinutes = value;
                this.NotifyOfPropertyChange("SpentMinutes");
            }
        }
    }
}
