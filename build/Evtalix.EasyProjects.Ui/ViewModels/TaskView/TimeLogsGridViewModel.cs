/*
 * A task-details tab that lists the current activity's time entries in a grid, adds a week of
 * entries through a dialog and deletes the selected rows. Rows load in OnModelBindAsync from
 * ActivityDetails.TimeLogs and are narrowed to the current user while ShowOnlyMyTimeLogs is on;
 * turning that flag on or off reloads the grid. OnDataChanged rebuilds the tab title with the
 * total hours each time the rows change. The ActivityDetails, Metadata and TaskId setters raise
 * IsEnabled, because its getter reads all three. Adding and deleting call the store one entry at a
 * time, then refresh, and send any failure to Notificator.
 */
using Evtalix.Framework;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Model;
using Caliburn.Micro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Framework.Extensions;
using Evtalix.EasyProjects.Ui.ViewModels.Dialogs;
using Evtalix.Resrces;
using Evtalix.Services;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public class TimeLogsGridViewModel: GridViewModel<TimeEntry>, ITaskDetailsTabViewModel, INotifyPanel
    {
	    #region Private
        private readonly IWindowManager _windowManager;
        #endregion
	    #region Public
        #region Properties
		/// <summary>
		/// Raises CanCreateTimeEntries and IsEnabled along with itself, because both getters read
		/// this value; assigning an equal value raises nothing.
		/// </summary>
		public ActivityDetails ActivityDetails {
			get { return _activityDetails; }
			set
			{
				if (object.Equals(_activityDetails, value))
					return;		
				_activityDetails = value;
				OnPropertyChanged(() => CanCreateTimeEntries);
				OnPropertyChanged(() => IsEnabled);
				OnPropertyChanged(() => ActivityDetails);
			}
		}
        private ActivityDetails _activityDetails;
        #endregion

        #region Properties 

        /// <summary>
        /// Gives the capability flags read by IsEnabled, OnModelBindAsync and the add dialog, so a
        /// change re-raises IsEnabled.
        /// </summary>
        public ConnectionMetadata Metadata {
			get { 
				return _metadata;
			}
			set {
				if (object.Equals(_metadata, value))
					return;

				_metadata = value;
				OnPropertyChanged(() => IsEnabled);
				OnPropertyChanged(() => Metadata);
			}
		}
        private ConnectionMetadata _metadata;
        #endregion

        #region Properties

        public bool TimeEntryActivityIsSupported {
			get { 
				return _timeEntryActivityIsSupported;
			}
			set {
				if (_timeEntryActivityIsSupported == value) 
					return;
				_timeEntryActivityIsSupported = value;
				OnPropertyChanged(() => TimeEntryActivityIsSupported);
			}
		}
        private bool _timeEntryActivityIsSupported;
        #endregion

        #region Properties

        public bool IsBillableSupported {
			get { 
				return _isBillableSupported;
			}
			set {
				if (_isBillableSupported == value) 
					return;
				_isBillableSupported = value;
				OnPropertyChanged(() => IsBillableSupported);
			}
		}
        private bool _isBillableSupported;
        #endregion

        #region Properties
        
        public bool IsBillable
        {
            get
            {
                return _isBillable;
            }
            set
            {
                if (_isBillable == value)
                    return;
                _isBillable = value;
                OnPropertyChanged(() => IsBillable);
            }
        }
        private bool _isBillable;
        #endregion

        #region Properties

		public string TimeActivityName {
			get { 
				return _timeActivityName;
			}
			set {
				if (string.Equals(_timeActivityName, value, StringComparison.Ordinal))
					return;
				_timeActivityName = value;
				OnPropertyChanged(() => TimeActivityName);
			}
		}
        private string _timeActivityName;
        #endregion

        #region Properties

		public string TimeActivityId {
			get { 
				return _timeActivityId;
			}
			set {
				if (string.Equals(_timeActivityId, value,StringComparison.Ordinal))
					return;
				_timeActivityId = value;
				OnPropertyChanged(() => TimeActivityId);
			}
		}
        private string _timeActivityId;
        #endregion

        #region Properties

        /// <summary>
        /// IsEnabled needs a non-empty id, so a change re-raises it.
        /// </summary>
        public int? TaskId
        {
            get
            {
                return _taskId;
            }
            set
            {
                if (Equals(TaskId, value))
                {
                    return;
                }
                _taskId = value;
                OnPropertyChanged(() => IsEnabled);
                OnPropertyChanged(() => TaskId);
            }
        }
        private int? _taskId;
        #endregion

        #region Properties

        public int? ProjectId
        {
            get
            {
                return _projectId;
            }
            set
            {
                if (Equals(ProjectId, value))
                {
                    return;
                }
                _projectId = value;
                OnPropertyChanged(() => ProjectId);
            }
        }
        private int? _projectId;
        #endregion

        #region Properties

        /// <summary>
        /// With no ActivityDetails yet this reports true; once details are set it uses the
        /// activity's own flag, so Activity must then be non-null.
        /// </summary>
        public bool CanCreateTimeEntries
        {
            get
            {
                return ActivityDetails == null || ActivityDetails.Activity.CanCreateTimeEntries;
            }
        }
        #endregion
        #region Properties

        public bool ShowOnlyMyTimeLogs
        {
            get
            {
                return _showOnlyMyTimeLogs;
            }
            set
            {
                if (_showOnlyMyTimeLogs == value)
                {
                    return;
                }
                _showOnlyMyTimeLogs = value;
                OnPropertyChanged(() => ShowOnlyMyTimeLogs);
            }
        }
        private bool _showOnlyMyTimeLogs;
        #endregion
        #region Properties

        /// <summary>
        /// All three must hold: a non-empty TaskId, details with time tracking (null details count
        /// as false) and server support; reading this requires Metadata to be assigned.
        /// </summary>
        public override bool IsEnabled
        {
            get
            {
                return !TaskId.IsEmptyOrNullId() && (ActivityDetails?.HasTimeTracking ?? false) && Metadata.TimeLogsIsSupported;
            }
        }
        #endregion

        #region Properties

        public int TabOrder
        {
            get
            {
                return 60;
            }
        }
        #endregion

        #region Properties

        public BindableCollection<TimeEntry> SelectedTimeLogs
        {
            get
            {
                return _selectedTimeLogs;
            }
            set
            {
                if (object.Equals(SelectedTimeLogs, value))
                    return;
                _selectedTimeLogs = value;
                OnPropertyChanged(() => SelectedTimeLogs);
            }
        }
        private BindableCollection<TimeEntry> _selectedTimeLogs;
        #endregion

        #endregion

        #region Protected

        protected override void OnInitialize() {
			base.OnInitialize();

            // Reloads the rows whenever the filter flag changes; the subscription is disposed with
            // Handlers.
            this.IfChanged(p => p.ShowOnlyMyTimeLogs)
                .Do(v => BeginRefreshData())
                .DisposeWith(Handlers);
        }

        protected override void OnDataChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // The title is reset first, so an empty or null collection shows the bare name; with
            // durations 1.5 and 2.25 the sum 3.75 is appended with at most two decimals.
            DisplayName = EpUiResx.TimeLogsGridViewModel_DisplayName;
            if (Data != null && Data.Count > 0)
            {
                DisplayName = EpUiResx.TimeLogsGridViewModel_DisplayName + Data.Sum(p => p.Duration).ToString("(0.## h.)");
            }
        }
	
		protected override async Task OnModelBindAsync()
		{
		    
            // The capability flags are copied before the column visibility below reads them.
            IsBillableSupported = Metadata.IsBillableSupported;
			TimeEntryActivityIsSupported = Metadata.TimeEntryActivityIsSupported;

			Column(p => p.TimeActivityName).SetVisible(TimeEntryActivityIsSupported);
			
            // When any condition fails, an empty collection replaces the rows, so entries from an
            // earlier task are not left on screen.
            if (TaskId.IsNotEmptyOrNullId() && ActivityDetails != null && ActivityDetails.HasTimeTracking)
            {
                IList<TimeEntry> logs = await ActivityDetails.TimeLogs.All();
                User currentUser = ActivityDetails.AccountInfo.CurrentUser;
                if (ShowOnlyMyTimeLogs)
                {
                    // Compares each entry's UserId with the current user's Id converted by ToId;
                    // other users' entries are dropped.
                    logs = logs.Where(l => l.UserId == currentUser.Id.ToId()).ToList();
                }
                Data = new BindableCollection<TimeEntry>(logs);
            }
            else
            {
			    Data = new BindableCollection<TimeEntry>();
            }
		}
		
        protected override void GenerateColumns(ICollection<GridColumnModel> columns)
        {            
            base.GenerateColumns(columns);

			AddColumnFor(p => p.Id).Hide();
			AddColumnFor(p => p.Duration).SetWidth(100);
			AddColumnFor(p => p.TimeActivityName).SetWidth(100);
			AddColumnFor(p => p.Description);
			AddColumnFor(p => p.EntryDate).SetWidth(80);
            // The user column is useless when every row is the current user's, so it is hidden
            // then; visibility is fixed when columns are generated, not when the flag changes
            // later.
            AddColumnFor(p => p.UserName).SetVisible(!ShowOnlyMyTimeLogs).Index = 7;
		}
		#endregion

		#region Protected 
		/// <summary>
		/// Because this is async void, no caller can await it or see its errors, so every exception
		/// is caught and sent to Notificator. The dialog preselects the activity marked IsDefault,
		/// else the first available, else null.
		/// </summary>
		public async void AddTimeLogsFromDialog()
        {
			try
			{
				var weeklyViewModel = new WeeklyTimeLogsViewModel {
					IsBillableSupported = Metadata.IsBillableSupported,
					TimeEntryActivityIsSupported = Metadata.TimeEntryActivityIsSupported,
					TimeActivities = ActivityDetails.AvailableTimeActivities,
					SelectedTimeEntryActivity = ActivityDetails.AvailableTimeActivities?.FirstOrDefault(x => x.IsDefault) ?? ActivityDetails.AvailableTimeActivities?.FirstOrDefault()
				};
                
				// Only an explicit true counts as accepted; false or null leaves the store
				// untouched.
				var dialogResult = _windowManager.ShowDialog(weeklyViewModel, settings: new Dictionary<string, object>() {{ "Topmost", true }});
				
                if (dialogResult == true)
				{
					// Each day with a duration becomes one entry; days without a duration are
					// skipped. With no selected activity the id is -1. TaskId.Value needs a
					// TaskId.
					var  timeEntries = weeklyViewModel.AllDays
					    .Where(d => d.Value.Duration.HasValue)
					    .ToList()
					    .Select((day => new TimeEntry
					    {
					        TimeActivityName = weeklyViewModel.SelectedTimeEntryActivity?.Name,
					        TimeActivityId = weeklyViewModel.SelectedTimeEntryActivity?.Id.ToId() ?? -1,
					        Description = day.Value.Description,
					        EntryDate = day.Value.Date,
					        Billable = day.Value.IsBillable,
					        TaskId = TaskId.Value,
					        Duration = day.Value.Duration.Value
					    }));
					
	                // Inserts run one after another; if one fails, the entries already inserted
	                // stay stored, and the refresh is skipped because control jumps to the catch.
	                foreach (var entry in timeEntries)
	                {
	                    await ActivityDetails.TimeLogs.Insert(entry);
	                }
			    	await RefreshData();
				}
			}
			catch(Exception ex){
			    Notificator.AddException(ex);
			}
		}
		
		/// <summary>
		/// After confirmation, deletes each selected entry, clears the selection and reloads;
		/// errors go to Notificator as in AddTimeLogsFromDialog.
		/// </summary>
		public async void RemoveTimeLogs()
		{
			try
			{
				var confirmation = new ConfirmationBoxViewModel { 
					Title = EpUiResx.ConfirmationBox_DeleteTimeLogs_Title, 
					Message = EpUiResx.ConfirmationBox_DeleteTimeLogs_Message 
				};

				if (_windowManager.ShowDialog(confirmation) == true)
				{
					foreach(var timelog in SelectedTimeLogs){
						await ActivityDetails.TimeLogs.Delete(timelog);
					}
					// Clearing after the deletes keeps deleted entries out of the selection, so
					// IsTimeLogsSelected returns false until the user picks again.
					SelectedTimeLogs.Clear();
					await RefreshData();
				}
			}
			catch(Exception ex){
			    Notificator.AddException(ex);
			}
		}
	
		/// <summary>
		/// Reads the selection collection that the public constructor creates.
		/// </summary>
		public bool IsTimeLogsSelected()
		{
			return SelectedTimeLogs.Count > 0;
		}
		#endregion
		
		#region Contructor
		/// <summary>
		/// Sets no window manager and applies none of the defaults below.
		/// </summary>
		protected TimeLogsGridViewModel() { }
		
		public TimeLogsGridViewModel(IWindowManager windowManager)
		{
			_windowManager = windowManager;
		    // An empty collection is set here, so selection code never meets null on this path.
		    SelectedTimeLogs = new BindableCollection<TimeEntry>();
		    ShowTotalSummary = true;
		    // Set before OnInitialize subscribes to changes, so this default does not trigger a
		    // reload.
		    ShowOnlyMyTimeLogs = true;
		    DisplayName = EpUiResx.TimeLogsGridViewModel_DisplayName;
		}
		#endregion
        #region Properties 

        /// <summary>
        /// Holds the notifications view model, with change notification on a new value.
        /// </summary>
        public NotificationsViewModel NotificationsViewModel {
			get { 
				return _notificationsViewModel;
			}
			set {
				if (object.Equals(_notificationsViewModel, value))
					return;
				_notificationsViewModel = value;
				OnPropertyChanged(() => NotificationsViewModel);
			}
		}
        private NotificationsViewModel _notificationsViewModel;
        #endregion

    }
}
