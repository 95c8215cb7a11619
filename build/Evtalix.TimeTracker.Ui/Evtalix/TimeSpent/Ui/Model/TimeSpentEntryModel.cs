/*
 * A SQLite-mapped time entry that tracks spent time with a start/stop timer and raises
 * property-change notifications for bound views. Time is split into banked minutes
 * (LastSpentMinutes) and an optional activation moment. While ActivationTime is set, SpentMinutes
 * adds the elapsed wall-clock minutes to the banked total. StartTimer sets the activation moment
 * and pings. StopTimer banks the running total, clears the activation and records the stop time.
 * Setters return early on equal values, and the timer setters also notify the derived
 * SpentMinutes, SpentHours and IsActive.
 */
namespace Evtalix.TimeSpent.Ui.Model {
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.Diagnostics.Contracts;

	using Evtalix.Framework;

	using SQLite;

	[Table("TimeEntries")]
	public class TimeSpentEntryModel : EntryKey{
		DateTime _entryDate;
		DateTime _stoppedDate;
		DateTime _lastPing;
		int _timeSpentEntryId;
		DateTime? _activationTime;
		double? _lastSpentMinutes;
		string _description;
		bool _isBillable;
		int? _activityId;
		int? _invoiceId;
		string _activityName;
		bool _isBilled;
		Exception _exportException;
		string _status;

		/// <summary>
		/// New entries start out billable.
		/// </summary>
		public TimeSpentEntryModel() {
			this.IsBillable = true;
		}

		[AutoIncrement, PrimaryKey]
		public int TimeSpentEntryId{
			get { return _timeSpentEntryId; }
			set{
				if(_timeSpentEntryId == value) return;
				_timeSpentEntryId = value;
				// Id only mirrors TimeSpentEntryId, so a key change must notify both names.
				NotifyOfPropertyChange(() => Id);
				NotifyOfPropertyChange(() => TimeSpentEntryId);
			}
		}

		[Ignore]
		public override int Id{
			get { return TimeSpentEntryId; }
		}

		public DateTime? ActivationTime{
			get { return _activationTime; }
			set{
				if(Equals(_activationTime, value)) return;
				_activationTime = value;
				NotifyOfPropertyChange(() => SpentMinutes);
				NotifyOfPropertyChange(() => SpentHours);
				NotifyOfPropertyChange(() => IsActive);
				NotifyOfPropertyChange(() => ActivationTime);
			}
		}

		public double? LastSpentMinutes{
			get { return _lastSpentMinutes; }
			set{
				if(Equals(_lastSpentMinutes, value)) return;
				_lastSpentMinutes = value;
				NotifyOfPropertyChange(() => SpentMinutes);
				NotifyOfPropertyChange(() => SpentHours);
				NotifyOfPropertyChange(() => LastSpentMinutes);
			}
		}

		[DataType(DataType.MultilineText)]
		public string Description{
			get { return _description; }
			set{
				if(String.Equals(_description, value, StringComparison.Ordinal)) return;
				_description = value;
				NotifyOfPropertyChange(() => Description);
			}
		}

		public bool IsBillable{
			get { return _isBillable; }
			set{
				if(_isBillable == value) return;
				_isBillable = value;
				NotifyOfPropertyChange(() => IsBillable);
			}
		}

		public DateTime EntryDate{
			get { return _entryDate; }
			set{
				if(DateTime.Equals(_entryDate, value)) return;
				// Only the calendar day is stored and the time of day is dropped.
				_entryDate = value.Date;
				NotifyOfPropertyChange(() => EntryDate);
			}
		}

		public DateTime StoppedDate{
			get { return _stoppedDate; }
			set{
				if(DateTime.Equals(_stoppedDate, value)) return;
				// The stop time is stored through DateTimeUtility.RoundToSeconds rather than as
				// given.
				_stoppedDate = DateTimeUtility.RoundToSeconds(value);
				NotifyOfPropertyChange(() => StoppedDate);
			}
		}

		public DateTime LastPing{
			get { return _lastPing; }
			// The setter is private, so Ping is the only way this value changes.
			private set{
				if(DateTime.Equals(_lastPing, value)) return;
				_lastPing = DateTimeUtility.RoundToSeconds(value);
				NotifyOfPropertyChange(() => LastPing);
			}
		}

		[Display(Name = "Activity"), Required]
		public int? ActivityId{
			get { return _activityId; }
			set{
				if(Equals(_activityId, value)) return;
				_activityId = value;
				NotifyOfPropertyChange(() => ActivityId);
			}
		}

		[Display(Name = "Invoice")]
		public int? InvoiceId{
			get { return _invoiceId; }
			set{
				if(Equals(_invoiceId, value)) return;
				_invoiceId = value;
				NotifyOfPropertyChange(() => InvoiceId);
			}
		}

		public string ActivityName{
			get { return _activityName; }
			set{
				if(String.Equals(_activityName, value, StringComparison.Ordinal)) return;
				_activityName = value;
				NotifyOfPropertyChange(() => ActivityName);
			}
		}

		public bool IsBilled{
			get { return _isBilled; }
			set{
				if(_isBilled == value) return;
				_isBilled = value;
				NotifyOfPropertyChange(() => IsBilled);
			}
		}

		[Ignore]
		public string EmailDomain{
			get{
				if(String.IsNullOrWhiteSpace(this.Email)) {
					return string.Empty;
				} else {
					int index = this.Email.IndexOf('@');
					return index > 0 ? this.Email.Remove(0, index) : string.Empty;
				}
			}
		}

		[Ignore]
		public double SpentMinutes{
			get{
				if(IsActive){
					Contract.Assert(this.ActivationTime.HasValue);
					// For example, 30 banked minutes with activation 15 minutes ago gives 45.
					return (LastSpentMinutes ?? 0) + DateTime.Now.Subtract(ActivationTime.Value).TotalMinutes;
				} else{
					return LastSpentMinutes ?? 0;
				}
			}
			set{
				// When the timer is running, the banked part is back-computed so the getter
				// returns the new value. Setting 60 with 15 minutes elapsed stores 45.
				if(SpentMinutes == value) return;
				if(!ActivationTime.HasValue){
					LastSpentMinutes = value;
				} else{
					LastSpentMinutes = value - DateTime.Now.Subtract(ActivationTime.Value).TotalMinutes;
				}
				NotifyOfPropertyChange(() => SpentHours);
				NotifyOfPropertyChange(() => SpentMinutes);
			}
		}

		[Ignore]
		public double SpentHours{
			get { return SpentMinutes/60.0; }
		}

		[Ignore]
		public bool IsActive{
			// An entry counts as running exactly when it has an activation moment.
			get { return ActivationTime.HasValue; }
			set{
				// Switching on starts the timer and switching off stops it, so binding a toggle to
				// this property drives the timer.
				if(IsActive == value) return;
				if(value) {
					this.StartTimer();
				} else {
					this.StopTimer();
				}
				NotifyOfPropertyChange(() => SpentMinutes);
				NotifyOfPropertyChange(() => SpentHours);
				NotifyOfPropertyChange(() => IsActive);
			}
		}

		[Ignore]
		public Exception ExportException {
			get { return this._exportException; }
			set {
				if (this._exportException == value) return;
				this._exportException = value;
				// IsHasException is derived from this field, so it must be notified here too.
				NotifyOfPropertyChange(() => this.IsHasException);
				NotifyOfPropertyChange(() => this.ExportException);
			}
		}

		[Ignore]
		public bool IsHasException => this.ExportException != null;

		public string Status {
			get { return this._status; }
			set {
				if (String.Equals(this._status, value, StringComparison.Ordinal)) return;
				this._status = value;
				NotifyOfPropertyChange(() => this.Status);
			}
		}

		public void Ping(){
			this.LastPing = DateTime.Now;
		}

		public void AddTime(TimeSpan span){
			if(!ActivationTime.HasValue){
				throw new InvalidOperationException("Can't add time to an inactive entry");
			}
			// Moving the activation moment earlier makes the elapsed part grow by the span. Adding
			// 10 minutes raises SpentMinutes by 10 without touching the banked minutes.
			ActivationTime = ActivationTime.Value.Subtract(span);
		}

		public void StartTimer(){
			ActivationTime = DateTime.Now;
			// Starting counts as activity, so the last-ping time is refreshed.
			Ping();
		}

		public void StopTimer(){
			// Banking must come before clearing ActivationTime. SpentMinutes only includes the
			// running minutes while the entry is active, so the reverse order would lose them.
			LastSpentMinutes = SpentMinutes;
			ActivationTime = null;
			StoppedDate = DateTime.Now;
		}
	}
}
