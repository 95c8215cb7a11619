/*
 * Dialog view model for entering hours per day across a week and posting them. Day objects are
 * kept per date in AllDays, so values entered for one week survive paging away and back. Days
 * holds the seven shown for the current week, starting on the UI culture's first day of the week.
 * After construction, any change to WeeklyFrom, whether from NextWeek, PrevWeek or InitDays
 * itself, reruns InitDays through the constructor's handler. InitDays rebuilds Days, reusing or
 * creating entries, and each new Day's changes re-raise TotalHrs and CanPostAndClose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using Evtalix.Framework;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Ui;
using Evtalix.Model;
using Evtalix.Services;

namespace Evtalix.EasyProjects.Ui.ViewModels.Dialogs
{
  public class WeeklyTimeLogsViewModel : ViewModelBase
  {
    /// <summary>
    /// Every Day created so far, keyed by date; TotalHrs sums all of them, so the total covers
    /// every week visited, not just the one shown.
    /// </summary>
    private Dictionary<DateTime, Day> _allDays;
    private ConnectionMetadata _metadata;
    /// <summary>
    /// The seven days currently shown, in order; FirstDay and LastDay read positions 0 and 6.
    /// </summary>
    private List<Day> _days;
    private bool _timeEntryActivityIsSupported;
    private bool _isBillableSupported;
    private Day _selectedDay;
    private Evtalix.Model.TimeActivity _selectedTimeEntryActivity;
    private IList<Evtalix.Model.TimeActivity> _timeActivities;
    private DateTime _weeklyFrom;
    private DateTime _weeklyTo;

    public Dictionary<DateTime, Day> AllDays
    {
      get => _allDays;
      set {
        if (Equals(AllDays, value))
          return;
        _allDays = value;
        OnPropertyChanged(() => TotalHrs);
        OnPropertyChanged(() => CanPostAndClose);
        OnPropertyChanged(() => AllDays);
      }
    }
    public ConnectionMetadata Metadata
    {
      get => _metadata;
      set
      {
        if (Equals(_metadata, value))
          return;
        _metadata = value;
        OnPropertyChanged(() => Metadata);
      }
    }
    public List<Day> Days
    {
      get => _days;
      set
      {
        if (Equals(Days, value))
          return;
        _days = value;
        // FirstDay, LastDay and TitleMonth are derived from Days, so they are re-raised together
        // with it.
        OnPropertyChanged(() => FirstDay);
        OnPropertyChanged(() => TitleMonth);
        OnPropertyChanged(() => LastDay);
        OnPropertyChanged(() => Days);
      }
    }
    public bool TimeEntryActivityIsSupported
    {
      get => _timeEntryActivityIsSupported;
      set {
        if (_timeEntryActivityIsSupported == value)
          return;
        _timeEntryActivityIsSupported = value;
        OnPropertyChanged(() => TimeEntryActivityIsSupported);
      }
    }
    public bool IsBillableSupported
    {
      get => _isBillableSupported;
      set {
        if (_isBillableSupported == value)
          return;
        _isBillableSupported = value;
        OnPropertyChanged(() => IsBillableSupported);
      }
    }
    public Day SelectedDay
    {
      get => _selectedDay;
      set
      {
        if (Equals(_selectedDay, value))
          return;
        _selectedDay = value;
        OnPropertyChanged(() => SelectedDay);
      }
    }

    public Evtalix.Model.TimeActivity SelectedTimeEntryActivity
    {
      get => _selectedTimeEntryActivity;
      set {
        if (Equals(_selectedTimeEntryActivity, value))
          return;
        _selectedTimeEntryActivity = value;
        OnPropertyChanged(() => SelectedTimeEntryActivity);
      }
    }

    public IList<Evtalix.Model.TimeActivity> TimeActivities
    {
      get => _timeActivities;
      set {
        if (Equals(TimeActivities, value))
          return;
        _timeActivities = value;
        OnPropertyChanged(() => TimeActivities);
      }
    }

    public string TitleMonth {
      get {
        if (LastDay == null || FirstDay == null)
          return $"{DateTime.Today:MMMM} {DateTime.Today:yyyy}";
        // Example: a week wholly in March gives the month and year once, while a week running from
        // March into April gives "March — April" followed by the first day's year.
        if (LastDay.Date.Month == FirstDay.Date.Month)
          return $"{LastDay.Date:MMMM} {LastDay.Date:yyyy}";
        return $"{FirstDay.Date:MMMM} — {LastDay.Date:MMMM} {FirstDay.Date:yyyy}";
      } 
    }

    public decimal? TotalHrs
    {
      get {
        // The nullable Sum skips days whose Duration is null and yields 0 when nothing has a
        // value, so untouched days add nothing.
        if (AllDays != null)
          return AllDays.Values.Sum(s => s.Duration);
	  return 0;
      }
    }

    public DateTime WeeklyFrom
    {
      get => _weeklyFrom;
      set {
        if (Equals(_weeklyFrom, value))
          return;
        _weeklyFrom = value;
        OnPropertyChanged(() => WeeklyFrom);
      }
    }
    public DateTime WeeklyTo
    {
      get => _weeklyTo;
      set {
        if (Equals(_weeklyTo, value))
          return;
        _weeklyTo = value;
        OnPropertyChanged(() => WeeklyTo);
      }
    }

    /// <summary>
    /// One day's time entry with its date, activity, description, billable flag and hours, plus
    /// IsSelected to mark the focused day.
    /// </summary>
    public class Day : NotifyObjectBase
    {
      private decimal? _duration;
      private DateTime _date;
      private string _timeActivityName;
      private int _timeActivityId;
      private string _description;
      private bool _isBillable;
      private bool _isSelected;

      public DateTime Date
      {
        get => _date;
        set
        {
          if (Equals(_date, value))
            return;
          _date = value;
          NotifyOfPropertyChange(() => IsToday);
          NotifyOfPropertyChange(() => Date);
        }
      }
      public string TimeActivityName
      {
        get => _timeActivityName;
        set {
          if (string.Equals(_timeActivityName, value))
            return;
          _timeActivityName = value;
          NotifyOfPropertyChange(() => TimeActivityName);
        }
      }
      public int TimeActivityId
      {
        get => _timeActivityId;
        set {
          if (_timeActivityId == value)
            return;
          _timeActivityId = value;

          NotifyOfPropertyChange(() => TimeActivityId);
        }
      }

      public string Description
      {
        get => _description;
        set {
          if (string.Equals(_description, value))
            return;
          _description = value;
          NotifyOfPropertyChange(() => Description);
        }
      }
      public decimal? Duration
      {
        get => _duration;
        set {
          if (Equals(Duration, value))
            return;
          // Only hours from 0.1 to 24 are accepted and anything else throws; null still passes
          // because both lifted comparisons are false for null. Example: 0.05 throws, 8 is stored,
          // null clears the value.
          if (value > 24 || value < 0.1m)
            throw new InvalidOperationException("Please enter valid hours between 0.1 and 24");

          var hasChanged = _duration != value;
          _duration = value;
          if (hasChanged)
            NotifyOfPropertyChange(() => Duration);
          NotifyOfPropertyChange(() => Duration);
        }
      }

      public bool IsBillable
      {
        get => _isBillable;
        set {
          if (_isBillable == value)
            return;
          _isBillable = value;
          NotifyOfPropertyChange(() => IsBillable);
        }
      }

      public bool IsSelected
      {
        get => _isSelected;
        set {
          if (_isSelected == value)
            return;
          _isSelected = value;
          NotifyOfPropertyChange(() => IsSelected);
        }
      }

      /// <summary>
      /// Compares only the date part, so a Date carrying a time of day still counts as today.
      /// </summary>
      public bool IsToday => DateTime.Today == Date.Date;

      public override string ToString()
      {
        // A day that is not today is labelled day/month, e.g. the fifth of March shows as 05/03.
        return IsToday ? "Today" : Date.ToString("dd/MM");
      }
    }

    /// <summary>
    /// Positions 0 and 6 rely on InitDays having filled all seven days.
    /// </summary>
    private Day FirstDay => Days[0];
    /// <summary>
    /// Taken from the current thread's UI culture, so a week starts on Sunday or Monday depending
    /// on the language settings.
    /// </summary>
    private DayOfWeek FirstDayOfWeek => System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat.FirstDayOfWeek;
    private Day LastDay => Days[6];

    protected override void OnInitialize()
    {
      EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.TimeTracker);
      // Days are first built here, because the constructor's WeeklyFrom handler only reacts to
      // later changes.
      InitDays();

      base.OnInitialize();
    }

    /// <summary>
    /// Clears the highlight on every shown day and marks only the given one; the argument is
    /// dereferenced, so it must not be null.
    /// </summary>
    public void FocusDay(Day focusDay)
    {
      Days.ForEach(a => a.IsSelected = false);
      SelectedDay = focusDay;
      SelectedDay.IsSelected = true;
      NotifyOfPropertyChange(() => SelectedDay.Description);
    }

    protected void InitDays()
    {
      // Created on the first call only; later calls clear and refill the same list instance below.
      if (Days == null)
        Days = new List<Day>(7);
      
      if (AllDays == null)
        AllDays = new Dictionary<DateTime, Day>();
      
      var startDate = WeeklyFrom;
      // Steps back to the first day of the week; example: with Monday first, a Thursday moves back
      // three days.
      while (startDate.DayOfWeek != FirstDayOfWeek)
        startDate = startDate.AddDays(-1);
      // If alignment moved the date, this assignment changes WeeklyFrom, and the constructor's
      // handler runs InitDays again from the already aligned date.
      WeeklyFrom = startDate;
      WeeklyTo = startDate.AddDays(7);

      Days.Clear();
      
      // Runs until the weekday wraps back to the first day of the week, giving seven days; the
      // do-while ensures the aligned start day itself is added.
      do
      {
        // A date already in AllDays reuses its Day with the values entered earlier and its
        // existing handler, so no handler is attached twice.
        if (AllDays.ContainsKey(startDate))
        {
          Days.Add(AllDays[startDate]);
          startDate = startDate.AddDays(1);
          continue;
        }
        
        var day = new Day{ Date = startDate };
        
        // Any property change on the day, not only Duration, re-raises the total and posting
        // availability.
        day.PropertyChanged += (_, __) =>
        {
          NotifyOfPropertyChange(() => TotalHrs);
          NotifyOfPropertyChange(() => CanPostAndClose);
        };

        Days.Add(day);
        AllDays.Add(startDate, day);
        startDate = startDate.AddDays(1);

      } while (startDate.DayOfWeek != FirstDayOfWeek);

      // Today is chosen only when nothing is selected yet and today falls in this week; otherwise
      // the previous selection, possibly from another week, is kept.
      if (SelectedDay == null)
        SelectedDay = Days.SingleOrDefault(s => s.Date == DateTime.Today);

      // Marks only the day matching the selected date; other days keep their earlier IsSelected
      // values until FocusDay clears them.
      Days.ForEach(a =>
      {
        if (SelectedDay == null || a.Date != SelectedDay.Date)
          return;
        
        a.IsSelected = true;
      });
      
      NotifyOfPropertyChange(() => Days);
      NotifyOfPropertyChange(() => TitleMonth);
    }

    public void NextWeek()
    {
      // The next week starts the day after the current last day; changing WeeklyFrom reruns
      // InitDays through the constructor's handler.
      WeeklyFrom = LastDay.Date.AddDays(1);
      WeeklyTo = WeeklyFrom.AddDays(6);
      Refresh();
    }

    public void PrevWeek()
    {
      // Seven days before the current first day is already aligned, so InitDays keeps it as the
      // start.
      WeeklyFrom = FirstDay.Date.AddDays(-7);
      WeeklyTo = WeeklyFrom.AddDays(6);
      Refresh();
    }

    public void PostAndClose()
    {
      TryClose(true);
    }

    public bool CanPostAndClose
    {
      get
      {
        // True only when the hours summed over all loaded days, including weeks not shown, are
        // above zero.
        return TotalHrs > 0;
      }
    }

    public void Cancel()
    {
      TryClose(false);
    }

    protected override void InitOnDesign()
    {
      // A design-time preview builds the week around today, the WeeklyFrom set in the constructor.
      InitDays();
    }

    public WeeklyTimeLogsViewModel()
    {
      // Assigned before the IfChanged subscription, so these initial values do not run InitDays;
      // OnInitialize does that.
      WeeklyFrom = DateTime.Today;
      WeeklyTo = DateTime.Today.AddDays(7);
      this.IfChanged(x => x.WeeklyFrom)
          .Do(InitDays).DisposeWith(Handlers);
    }
  }
}
