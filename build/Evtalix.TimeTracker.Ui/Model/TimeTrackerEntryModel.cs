/*
 * Represents one tracked block of work that sqlite-net stores in the TimeEntries table, building
 * on EntryKey for the Subject and Email it reads. Every setter skips equal values and otherwise
 * raises change notifications, and derived properties such as TotalHours, Summary and IsActive are
 * notified alongside the field they depend on. Time is not counted here: StartWatch and StopWatch
 * only flip Status, and callers grow Duration through AddTime. Several members, including Status
 * and the export error, carry Ignore and so exist only in memory.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Evtalix.Framework;
using SQLite;

namespace Evtalix.TimeTracker.Ui.Model
{
	[Table("TimeEntries")]
	public class TimeTrackerEntryModel : EntryKey
	{
		private int _timeTrackerEntryId;

		/// <summary>
		/// Sets the defaults: billable, created now, and Hold, which differs from the enum's zero
		/// value Active. The handler writes the field rather than LastActivity, so it raises no
		/// further notification. Because it is attached after the defaults are assigned, those
		/// first assignments leave LastActivity unset.
		/// </summary>
		public TimeTrackerEntryModel()
		{
			Duration = new TimeSpan();
			IsBillable = true;
			Created = DateTime.Now;
			Status = TimeTrackerStatus.Hold;
			PropertyChanged += (sender, args) =>
			{
				_lastActivity = DateTime.Now;
			};
		}

		[AutoIncrement, PrimaryKey]
		public int TimeTrackerEntryId
		{
			get { return _timeTrackerEntryId; }
			set
			{
				if (_timeTrackerEntryId == value) return;
				_timeTrackerEntryId = value;
				NotifyOfPropertyChange(nameof(TimeTrackerEntryId));
				// Keeps the in-memory Id in step with the key, e.g. 42 gives "42"; Id itself is
				// Ignore and is not stored.
				Id = value.ToString();
			}
		}

		[Ignore]
		public string Id
		{
			get { return _id; }
			set
			{
				if (string.Equals(_id, value, StringComparison.Ordinal)) return;
				_id = value;
				NotifyOfPropertyChange(nameof(Id));
			}
		}

		public string Name
		{
			get { return _name; }
			set
			{
				if (string.Equals(_name, value, StringComparison.Ordinal)) return;
				_name = value;
				NotifyOfPropertyChange(nameof(Name));
			}
		}

		[Display(Name = "Activity")]
		[Required]
		public string ActivityId
		{
			get { return _activityId; }
			set
			{
				if (string.Equals(_activityId, value, StringComparison.Ordinal)) return;
				_activityId = value;
				NotifyOfPropertyChange(nameof(ActivityId));
			}
		}

		public string ActivityName
		{
			get { return _activityName; }
			set
			{
				if (string.Equals(_activityName, value, StringComparison.Ordinal)) return;
				_activityName = value;
				NotifyOfPropertyChange(nameof(ActivityName));
			}
		}

		[Display(Name = "Time Activity")]
		public string TimeEntryActivityId
		{
			get { return _timeEntryActivityId; }
			set
			{
				if (string.Equals(_timeEntryActivityId, value, StringComparison.Ordinal)) return;
				_timeEntryActivityId = value;
				NotifyOfPropertyChange(nameof(TimeEntryActivityId));
			}
		}

		[Ignore]
		public string TimeEntryActivityName
		{
			get { return _timeEntryActivityName; }
			set
			{
				if (string.Equals(_timeEntryActivityName, value, StringComparison.Ordinal)) return;
				_timeEntryActivityName = value;
				NotifyOfPropertyChange(nameof(TimeEntryActivityName));
			}
		}

		public string ExportStatus
		{
			get { return _exportStatus; }
			set
			{
				if (string.Equals(_exportStatus, value, StringComparison.Ordinal)) return;
				_exportStatus = value;
				NotifyOfPropertyChange(nameof(ExportStatus));
			}
		}

		public TimeSpan Duration
		{
			get { return _duration; }
			set
			{
				if (TimeSpan.Equals(_duration, value)) return;
				_duration = value;
				// TotalHours is computed from Duration, so it is notified here as well; e.g. 1 h
				// 30 min reads as 1.5.
				NotifyOfPropertyChange(nameof(TotalHours));
				NotifyOfPropertyChange(nameof(Duration));
			}
		}

		public double TotalHours => Duration.TotalHours;

		/// <summary>
		/// EntryDate is stored in the field named _from.
		/// </summary>
		public DateTime EntryDate
		{
			get { return _from; }
			set
			{
				if (DateTime.Equals(_from, value)) return;
				_from = value;
				NotifyOfPropertyChange(nameof(EntryDate));
			}
		}

		public DateTime Created
		{
			get { return _created; }
			set
			{
				if (DateTime.Equals(_created, value)) return;
				_created = value;
				NotifyOfPropertyChange(nameof(Created));
			}
		}

		public DateTime LastActivity
		{
			get { return _lastActivity; }
			set
			{
				if (DateTime.Equals(_lastActivity, value)) return;
				_lastActivity = value;
				NotifyOfPropertyChange(nameof(LastActivity));
			}
		}

		public DateTime? LastPing
		{
			get { return _lastPing; }
			set
			{
				if (Nullable.Equals(LastPing, value)) return;
				_lastPing = value;
				NotifyOfPropertyChange(nameof(LastPing));
			}
		}

		[DataType(DataType.MultilineText)]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				if (string.Equals(_description, value, StringComparison.Ordinal)) return;
				_description = value;
				// Summary is built from Description, so its listeners are told as well.
				NotifyOfPropertyChange(nameof(Summary));
				NotifyOfPropertyChange(nameof(Description));
			}
		}

		/// <summary>
		/// Returns Subject when Description is empty or equal to it, Description when Subject is
		/// empty, and otherwise both, e.g. Subject "Call" and Description "notes" give "Call, "
		/// followed by a line break and "notes".
		/// </summary>
		[DataType(DataType.MultilineText)]
		public string Summary
		{
			get
			{
				if (Description.IsNullOrEmpty() || Description.Equals(Subject))
					return Subject;

				if (Subject.IsNullOrEmpty())
					return Description;

				return $"{Subject}, {Environment.NewLine}{Description}";
			}
		}

		public string Company
		{
			// Falls back to the email domain whenever no company is set, so an empty string
			// assigned here still reads back as the domain.
			get { return string.IsNullOrEmpty(_company) ? GetDomain() : _company; }
			set
			{
				if (string.Equals(_company, value, StringComparison.Ordinal)) return;
				_company = value;
				NotifyOfPropertyChange(nameof(Company)); 
			}
		}

		[Display(Name = "Invoice")]
		public int? InvoiceId
		{
			get { return _invoiceId; }
			set
			{
				if (Nullable.Equals(InvoiceId, value)) return;
				_invoiceId = value;
				NotifyOfPropertyChange(nameof(InvoiceId));
			}
		}

		public bool IsBillable
		{
			get { return _isBillable; }
			set
			{
				if (_isBillable == value) return; 
				_isBillable = value;
				NotifyOfPropertyChange(nameof(IsBillable));
			}
		}

		public bool IsBilled
		{
			get { return _isBilled; }
			set
			{
				if (_isBilled == value) return;
				_isBilled = value;
				NotifyOfPropertyChange(nameof(IsBilled));
			}
		}

		private string _id;
		private string _name;
		private string _activityId;
		private string _timeEntryActivityId;
		private string _timeEntryActivityName;
		private string _exportStatus;
		private TimeSpan _duration;
		private DateTime _from;
		private DateTime _created;
		private DateTime _lastActivity;
		private DateTime? _lastPing;
		private string _description;
		private string _company;
		private int? _invoiceId;
		private bool _isBillable;
		private bool _isBilled;
		private string _activityName;
		private TimeTrackerStatus _status;

		/// <summary>
		/// Ignore keeps the status out of the table, so an entry rebuilt through the parameterless
		/// constructor starts in Hold.
		/// </summary>
		[Ignore]
		public TimeTrackerStatus Status
		{
			get { return _status; }
			set
			{
				if (_status == value) return;
				_status = value;
				NotifyOfPropertyChange(nameof(IsActive));
				NotifyOfPropertyChange(nameof(Status));
			}
		}

		[Ignore]
		public bool IsActive => Status == TimeTrackerStatus.Active;

		/// <summary>
		/// Goes through the Duration setter so that the TotalHours and Duration notifications fire;
		/// a zero span changes nothing and raises nothing.
		/// </summary>
		public void AddTime(TimeSpan span)
		{
			Duration = Duration.Add(span);
		}

		public void StartWatch()
		{
			Status = TimeTrackerStatus.Active;
		}

		public void StopWatch()
		{
			Status = TimeTrackerStatus.Hold;
		}

		public string GetDomain()
		{
			if (string.IsNullOrWhiteSpace(Email)) return string.Empty;
			var at = Email.IndexOf('@');

			if (at <= 0) return string.Empty;
			return Email.Remove(0, at);
		}

		[Ignore]
		public string EmailDomain => GetDomain();

        private Exception _exportException;

		[Ignore]
        public Exception ExportException
        {
            get { return _exportException; }
            set
            {
                if (Equals(_exportException, value)) return;
                _exportException = value;
                // IsHasException derives from this field, so it is notified first.
                NotifyOfPropertyChange(nameof(IsHasException));
                NotifyOfPropertyChange(nameof(ExportException));
            }
        }

		[Ignore]
        public bool IsHasException => ExportException != null;

		public override string ToString()
		{
			return $"#{TimeTrackerEntryId} {Subject.Truncate(13)} {EntryDate} {Duration} {Status}";
		}
	}
}
