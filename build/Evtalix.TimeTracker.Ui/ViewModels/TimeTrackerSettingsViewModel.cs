/*
 * Backs the time-tracking tab of the settings window. Most properties have no backing field: they
 * read Properties.TimeTrackerSettings.Default directly. Their setters write the new value, save
 * the settings object and raise a change notification, so each edit is persisted immediately with
 * no separate apply step. IsEnabledTimeTracking stores its value in the product's own settings
 * under ActivityTracker and in the shared TimeTrackingSettings otherwise. Reset writes defaults
 * through these same setters, and OnInitialize keeps IsShowIcon in step when the stored value
 * changes outside this view model.
 */
namespace Evtalix.TimeTracker.Ui.ViewModels
{
	using Framework;
	using Framework.Extensions;
	using Framework.Licensing;
	using Framework.Settings;
	using Framework.Ui;
	using Framework.Ui.ViewModels;

	public class TimeTrackerSettingsViewModel
		: ViewModelBase, ISettingsTabViewModel
	{
		/// <summary>
		/// Used only to write IsEnabledTimeTracking outside ActivityTracker; reads of that value go
		/// through SettingsManager.Current instead.
		/// </summary>
		private readonly ISettingsProvider _settingsManager;

		/// <summary>
		/// These three flags live only in memory; unlike the settings-backed properties, they are
		/// never saved.
		/// </summary>
		private bool _isChangedSettings;
		private bool _weekOptionsEnabled = true;
		private bool _enabledOption = true;

		public TimeTrackerSettingsViewModel()
		{

		}

		public TimeTrackerSettingsViewModel(ISettingsProvider settingsManager)
		{
			_settingsManager = settingsManager;
			DisplayName = "Time Tracking";
		}

		public bool IsChangedSettings
		{
			get => _isChangedSettings;
			set
			{
				if (_isChangedSettings == value)
				{
					return;
				}

				_isChangedSettings = value;
				OnPropertyChanged(() => IsChangedSettings);
			}
		}

		/// <summary>
		/// A constant value exposed through ISettingsTabViewModel.
		/// </summary>
		public int TabOrder => 900;

		public bool WeekOptionsEnabled
		{
			get => _weekOptionsEnabled;
			set
			{
				if (_weekOptionsEnabled == value)
				{
					return;
				}

				_weekOptionsEnabled = value;
				OnPropertyChanged(() => WeekOptionsEnabled);
			}
		}

		public bool EnabledOption
		{
			get => _enabledOption;
			set
			{
				if (_enabledOption == value)
				{
					return;
				}

				_enabledOption = value;
				OnPropertyChanged(() => EnabledOption);
			}
		}

		public bool IsShowIcon
		{
			get => Properties.TimeTrackerSettings.Default.IsShowIcon;
			set
			{
				// Comparing against the getter returns early on an unchanged value, so neither
				// Save nor the notification fires for a no-op assignment.
				if (IsShowIcon == value)
				{
					return;
				}

				if (Properties.TimeTrackerSettings.Default.IsShowIcon != value)
				{
					Properties.TimeTrackerSettings.Default.IsShowIcon = value;
					Properties.TimeTrackerSettings.Default.Save();
				}

				OnPropertyChanged(() => IsShowIcon);
			}
		}

		public int DoNotStoreEntriesLessThanMinutes
		{
			// The setter stores any int, including zero or negative values, with no range check.
			get => Properties.TimeTrackerSettings.Default.DoNotStoreEntriesLessThanMinutes;
			set
			{
				if (DoNotStoreEntriesLessThanMinutes == value)
				{
					return;
				}

				if (Properties.TimeTrackerSettings.Default.DoNotStoreEntriesLessThanMinutes != value)
				{
					Properties.TimeTrackerSettings.Default.DoNotStoreEntriesLessThanMinutes = value;
					Properties.TimeTrackerSettings.Default.Save();
				}

				OnPropertyChanged(() => DoNotStoreEntriesLessThanMinutes);
			}
		}

		public bool IsDoNotStoreEntriesLessThanEnabled
		{
			get => Properties.TimeTrackerSettings.Default.IsDoNotStoreEntriesLessThanEnabled;
			set
			{
				if (IsDoNotStoreEntriesLessThanEnabled == value)
				{
					return;
				}

				if (Properties.TimeTrackerSettings.Default.IsDoNotStoreEntriesLessThanEnabled != value)
				{
					Properties.TimeTrackerSettings.Default.IsDoNotStoreEntriesLessThanEnabled = value;
					Properties.TimeTrackerSettings.Default.Save();
				}

				OnPropertyChanged(() => IsDoNotStoreEntriesLessThanEnabled);
			}
		}

		public bool IsMinimumMinutesStoreForTimeEntries
		{
			get => Properties.TimeTrackerSettings.Default.IsMinimumMinutesStoreForTimeEntries;
			set
			{
				if (IsMinimumMinutesStoreForTimeEntries == value)
				{
					return;
				}

				if (Properties.TimeTrackerSettings.Default.IsMinimumMinutesStoreForTimeEntries != value)
				{
					Properties.TimeTrackerSettings.Default.IsMinimumMinutesStoreForTimeEntries = value;
					Properties.TimeTrackerSettings.Default.Save();
				}

				OnPropertyChanged(() => IsMinimumMinutesStoreForTimeEntries);
			}
		}

		public int MinimumMinutesStoreForTimeEntries
		{
			get => Properties.TimeTrackerSettings.Default.MinimumMinutesStoreForTimeEntries;
			set
			{
				if (MinimumMinutesStoreForTimeEntries == value)
				{
					return;
				}

				if (Properties.TimeTrackerSettings.Default.MinimumMinutesStoreForTimeEntries != value)
				{
					Properties.TimeTrackerSettings.Default.MinimumMinutesStoreForTimeEntries = value;
					Properties.TimeTrackerSettings.Default.Save();
				}

				OnPropertyChanged(() => MinimumMinutesStoreForTimeEntries);
			}
		}
		public bool IsIgnoreWeekend
		{
			get => Properties.TimeTrackerSettings.Default.IsIgnoreWeekend;
			set
			{
				if (IsIgnoreWeekend == value)
				{
					return;
				}

				if (Properties.TimeTrackerSettings.Default.IsIgnoreWeekend != value)
				{
					Properties.TimeTrackerSettings.Default.IsIgnoreWeekend = value;
					Properties.TimeTrackerSettings.Default.Save();
				}

				OnPropertyChanged(() => IsIgnoreWeekend);
			}
		}

		public int WorkHoursPerDay
		{
			// Reset does not assign this property or IsIgnoreWeekend, so both keep their saved
			// values.
			get => Properties.TimeTrackerSettings.Default.WorkHoursPerDay;
			set
			{
				if (WorkHoursPerDay == value)
				{
					return;
				}

				if (Properties.TimeTrackerSettings.Default.WorkHoursPerDay != value)
				{
					Properties.TimeTrackerSettings.Default.WorkHoursPerDay = value;
					Properties.TimeTrackerSettings.Default.Save();
				}

				OnPropertyChanged(() => WorkHoursPerDay);
			}
		}

		public bool IsEnabledTimeTracking
		{
			get
			{
				// The value source depends on the running product: ActivityTracker reads its own
				// setting and every other product reads the shared settings. The setter follows
				// the same split.
				return ProductInfo.Current.Product != LicenseProduct.ActivityTracker ?
					SettingsManager.Current.TimeTrackingSettings.IsEnabled :
					Properties.TimeTrackerSettings.Default.IsEnabledAutoTimeTracking;
			}
			set
			{
				if (IsEnabledTimeTracking == value)
				{
					return;
				}

				if (ProductInfo.Current.Product == LicenseProduct.ActivityTracker)
				{
					Properties.TimeTrackerSettings.Default.IsEnabledAutoTimeTracking = value;
					Properties.TimeTrackerSettings.Default.Save();
				}
				else
				{
					// Passes the property name along with the change to the shared
					// TimeTrackingSettings.
					_settingsManager.UpdateSettings<TimeTrackingSettings>(x => x.IsEnabled = value, nameof(IsEnabledTimeTracking));
				}

				OnPropertyChanged(() => IsEnabledTimeTracking);
			}
		}


		/// <summary>
		/// Assigns through the property setters, so only values that differ from storage are
		/// written, each with its own Save call. Time tracking is switched on by default only for
		/// ActivityTracker.
		/// </summary>
		public void Reset()
		{
			IsShowIcon = true;
			DoNotStoreEntriesLessThanMinutes = 1;
			MinimumMinutesStoreForTimeEntries = 5;
			IsDoNotStoreEntriesLessThanEnabled = true;
			IsMinimumMinutesStoreForTimeEntries = false;
			IsEnabledTimeTracking = ProductInfo.Current.Product == LicenseProduct.ActivityTracker;
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			// Re-raises the IsShowIcon notification when the stored setting changes elsewhere; the
			// subscription is disposed with Handlers.
			Properties.TimeTrackerSettings.Default.IfChanged(p => p.IsShowIcon)
				.Do(() => NotifyOfPropertyChange(() => IsShowIcon))
				.DisposeWith(Handlers);
		}
	}
}
