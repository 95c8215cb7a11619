/*
 * Settings tab view model for the calendar sync options and for a grid that maps Outlook calendar
 * folders to projects. OnModelBindAsync loads values from the settings provider unless edits are
 * pending, and OnSubmitModelAsync writes them back. Both first drop grid rows that lack a folder
 * or a project. IsDataChanged is the shared dirty flag: option edits outside data binding and grid
 * collection changes set it, and a load or submit clears it, with IsChangedSettings mirroring it.
 * The Outlook calendar folder list is fetched only when sync is enabled and the current list
 * exists but is empty.
 */
#region using

using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using Caliburn.Micro;
using Evtalix.Framework;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Office.Outlook.Properties;
using Evtalix.Office.Outlook;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.EasyProjects.Ui;
using Evtalix.EasyProjects.Ui.LookUps;
using Evtalix.EasyProjects.Ui.ViewModels;
using Evtalix.Model;
using Evtalix.Services;
using Task = System.Threading.Tasks.Task;
using IdExtensions = global::IdExtensions;

#endregion

namespace Evtalix.Office.Outlook.ViewModels
{
    public partial class CalendarSyncOptionsViewModel : UiGridViewModel<CalendarSyncItem>, ISettingsTabViewModel
    {
        #region Fields

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Source and sink for the persisted options, used by both load and submit; the
        /// parameterless constructor leaves it null.
        /// </summary>
        private readonly ISettingsProvider<CalendarSyncSettings> _settingsProvider;

        private NotificationsViewModel _notificationsViewModel;
        private bool _isChangedSettings;
        private bool _isSyncEnabled;
        private bool _postTimeEntries;
        private bool _postTimeEntriesOnlyForOccurredEvents;
        private bool _doNotSyncOldEvents;
        private int _daysForOldEvents;
        private IList<CalendarFolderDataModel> _calendarFolders;
        private ProjectLookUp _projectLookUp;
        private CalendarSyncItem _selectedItem;

        #endregion

        #region Properties

        public NotificationsViewModel NotificationsViewModel
        {
            get
            {
                return _notificationsViewModel;
            }
            set
            {
                if (Equals(_notificationsViewModel, value))
                {
                    return;
                }
                _notificationsViewModel = value;
                OnPropertyChanged(() => NotificationsViewModel);
            }
        }

        /// <summary>
        /// Fixed position value for this settings tab; it does not depend on any state.
        /// </summary>
        public int TabOrder
        {
            get
            {
                return 700;
            }
        }

        /// <summary>
        /// The setter is private: OnInitialize copies IsDataChanged into this flag, and a submit
        /// clears it directly.
        /// </summary>
        public bool IsChangedSettings
        {
            get
            {
                return _isChangedSettings;
            }
            private set
            {
                if (_isChangedSettings == value)
                {
                    return;
                }
                _isChangedSettings = value;
                OnPropertyChanged(() => IsChangedSettings);
            }
        }

        public bool IsSyncEnabled
        {
            get
            {
                return _isSyncEnabled;
            }
            set
            {
                if (_isSyncEnabled == value)
                {
                    return;
                }
                _isSyncEnabled = value;
                OnPropertyChanged(() => IsSyncEnabled);
            }
        }

        public bool PostTimeEntries
        {
            get
            {
                return _postTimeEntries;
            }
            set
            {
                if (_postTimeEntries == value)
                {
                    return;
                }
                _postTimeEntries = value;
                OnPropertyChanged(() => PostTimeEntries);
            }
        }

        public bool PostTimeEntriesOnlyForOccurredEvents
        {
            get
            {
                return _postTimeEntriesOnlyForOccurredEvents;
            }
            set
            {
                if (_postTimeEntriesOnlyForOccurredEvents == value)
                {
                    return;
                }
                _postTimeEntriesOnlyForOccurredEvents = value;
                OnPropertyChanged(() => PostTimeEntriesOnlyForOccurredEvents);
            }
        }

        public bool DoNotSyncOldEvents
        {
            get
            {
                return _doNotSyncOldEvents;
            }
            set
            {
                if (_doNotSyncOldEvents == value)
                {
                    return;
                }
                _doNotSyncOldEvents = value;
                OnPropertyChanged(() => DoNotSyncOldEvents);
            }
        }

        /// <summary>
        /// No range check is made here, so any int, including zero or a negative value, is stored
        /// and later saved as it is.
        /// </summary>
        public int DaysForOldEvents
        {
            get
            {
                return _daysForOldEvents;
            }
            set
            {
                if (_daysForOldEvents == value)
                {
                    return;
                }
                _daysForOldEvents = value;
                OnPropertyChanged(() => DaysForOldEvents);
            }
        }

        /// <summary>
        /// For the List instances built in this class, Equals is reference equality, so assigning a
        /// freshly built list always raises a change notification.
        /// </summary>
        public IList<CalendarFolderDataModel> CalendarFolders
        {
            get
            {
                return _calendarFolders;
            }
            set
            {
                if (Equals(CalendarFolders, value))
                {
                    return;
                }
                _calendarFolders = value;
                OnPropertyChanged(() => CalendarFolders);
            }
        }

        public ProjectLookUp ProjectLookUp
        {
            get
            {
                return _projectLookUp;
            }
            set
            {
                if (Equals(_projectLookUp, value))
                {
                    return;
                }
                _projectLookUp = value;
                OnPropertyChanged(() => ProjectLookUp);
            }
        }

        public override string DisplayName
        {
            get
            {
                return OlResx.SettingsView_CalendarSyncOptionsViewModel_DisplayName;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Both dependencies end up null here; InitOnDesign uses neither of them.
        /// </summary>
        public CalendarSyncOptionsViewModel()
            : this(null, null)
        {
        }

        public CalendarSyncOptionsViewModel(
            ISettingsProvider<CalendarSyncSettings> settingsProvider,
            OlApplicationWrapper olApplicationWrapper)
        {
            _settingsProvider = settingsProvider;

            _olApplicationWrapper = olApplicationWrapper;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills sample state with three options on and a single grid row mapping the folder id
        /// "folder" to project 1.
        /// </summary>
        protected override void InitOnDesign()
        {
            base.InitOnDesign();

            IsSyncEnabled = true;
            PostTimeEntries = true;
            DoNotSyncOldEvents = true;

            // Null-conditional, because nothing guarantees the notifications view model has been
            // assigned at this point.
            NotificationsViewModel?.ClearAll();

            Data = new BindableCollection<CalendarSyncItem>
            {
                new CalendarSyncItem
                {
                    FolderEntryID = "folder",
                    ProjectId = 1
                }
            };
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // ProjectLookUp is dereferenced without a null check, so it must be assigned before
            // initialization.
            ProjectLookUp.Parent = this;
            ProjectLookUp.ConductWith(this);

            this.IfChanged(x => x.IsDataChanged)
                .Do(x =>
                {
                    x.IsChangedSettings = x.IsDataChanged;
                });

            // Turning sync on triggers a folder fetch; turning it off fetches nothing.
            this.IfChanged(x => x.IsSyncEnabled)
               .If(x => x.IsSyncEnabled)
               .Do(BindAvailableCalendarFolders);

            // Any option change marks the tab dirty, except while IsDataBinding is true. This
            // keeps values pushed in during a load from counting as user edits.
            this.IfChanged(x => x.IsSyncEnabled)
                .Or(x => x.PostTimeEntries)
                .Or(x => x.PostTimeEntriesOnlyForOccurredEvents)
                .Or(x => x.DoNotSyncOldEvents)
                .Or(x => x.DaysForOldEvents)
                .If(x => !x.IsDataBinding)
                .Do(() =>
                {
                    IsDataChanged = true;
                });
        }

        protected override void OnModelBind()
        {
            BindAvailableCalendarFolders();
        }

        /// <summary>
        /// Loads Outlook calendar folders for the folder picker, only when sync is enabled and the
        /// current list has no entries.
        /// </summary>
        private void BindAvailableCalendarFolders()
        {
            if (!IsSyncEnabled)
            {
                // With sync off, the method only ensures the list is not null, so AddSuggested can
                // enumerate it without fetching anything from Outlook.
                CalendarFolders = CalendarFolders ?? new List<CalendarFolderDataModel>();
                return;
            }

            // An existing list with entries is kept, so repeated binds or toggles do not query
            // Outlook again.
            if (CalendarFolders?.Count != 0)
            {
                return;
            }

            // The busy ticket is disposed when the block ends, even if the Outlook call throws.
            using (BusyWatcher.GetTicket())
            {
                // Paths ending in "TimeProfile" or "TimeProfile1" are excluded. Each remaining
                // folder becomes a picker entry carrying its entry id, full path and name.
                CalendarFolders = _olApplicationWrapper
                    .GetFolders(OlApplicationWrapper.FolderType.Calendar, true)
                    .Where(x => !x.FolderPath.EndsWith("TimeProfile") && !x.FolderPath.EndsWith("TimeProfile1"))
                    .Select(x => new CalendarFolderDataModel
                    {
                        EntryID = x.EntryID,
                        FullPath = x.FolderPath,
                        Name = x.Name,
                    })
                    .ToList();
            }
        }

        /// <summary>
        /// Runs synchronously despite being async. Invalid rows are dropped first. If edits are
        /// pending, the stored settings are not reloaded, so an unsaved change survives a rebind.
        /// </summary>
        protected override async Task OnModelBindAsync()
        {
            ClearInvalidItems();

            if (IsDataChanged)
            {
                return;
            }

            var settings = _settingsProvider.Get();

            IsSyncEnabled = settings.EnableSync;
            PostTimeEntries = settings.PostTimeEntries;
            PostTimeEntriesOnlyForOccurredEvents = settings.PostTimeEntriesOnlyForOccurredEvents;
            DoNotSyncOldEvents = settings.DoNotSyncOldEvents;
            DaysForOldEvents = settings.DaysForOldEvents;
            // Replaces the grid collection with the stored folder-to-project mappings.
            Data = settings.SyncFolders.ToBindableList();

            // The assignments above can raise change handling, such as collection events reaching
            // OnDataChanged. Clearing the flag afterwards marks the freshly loaded state as clean.
            IsDataChanged = false;
        }

        /// <summary>
        /// Persists the current options and grid rows through a single UpdateSettings callback,
        /// after dropping incomplete rows.
        /// </summary>
        protected override async Task OnSubmitModelAsync()
        {
            ClearInvalidItems();

            _settingsProvider.UpdateSettings(x =>
            {
                // ToList copies the rows into a new list, so later grid edits do not alter the
                // list handed to the settings.
                x.SyncFolders = Data.ToList();
                x.EnableSync = IsSyncEnabled;
                x.PostTimeEntries = PostTimeEntries;
                x.PostTimeEntriesOnlyForOccurredEvents = PostTimeEntriesOnlyForOccurredEvents;
                x.DoNotSyncOldEvents = DoNotSyncOldEvents;
                x.DaysForOldEvents = DaysForOldEvents;
            });

            // Both flags are cleared so the tab reads as unchanged after saving. IsChangedSettings
            // is also set directly instead of relying only on the IsDataChanged trigger.
            IsDataChanged = false;
            IsChangedSettings = false;
        }

        /// <summary>
        /// A row is invalid when its folder entry id is null or empty, or its project id counts as
        /// empty. Candidates are copied with ToList first, because removing items while enumerating
        /// the same collection would throw.
        /// </summary>
        private void ClearInvalidItems()
        {
            foreach (var item in Data.Where(x => x.FolderEntryID.IsNullOrEmpty() ||
                x.ProjectId.IsEmptyId())
                .ToList())
            {
                Data.Remove(item);
            }
        }

        /// <summary>
        /// Any add, remove or replace in the grid marks the tab dirty, including removals made by
        /// ClearInvalidItems and RemoveItem.
        /// </summary>
        protected override void OnDataChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            base.OnDataChanged(sender, eventArgs);
            IsDataChanged = true;
        }

        /// <summary>
        /// By Caliburn.Micro convention this guards the RemoveItem action. It is true whenever a
        /// row is selected.
        /// </summary>
        public bool CanRemoveItem
        {
            get
            {
                return SelectedItem != null;
            }
        }

        public override CalendarSyncItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                if (Equals(_selectedItem, value))
                {
                    return;
                }
                
                _selectedItem = value;

                // CanRemoveItem is derived from the selection, so it is re-announced whenever the
                // selection changes.
                OnPropertyChanged(() => CanRemoveItem);
                OnPropertyChanged(() => SelectedItem);
            }
        }

        /// <summary>
        /// Removes the selected row. The selection itself is not cleared here.
        /// </summary>
        public void RemoveItem()
        {
            Data.Remove(SelectedItem);
        }

        /// <summary>
        /// Picks a default project by case-sensitive name match, preferring names that end in
        /// "Calendar" over names that merely contain it. For example, with "Calendar Tasks" listed
        /// before "Work Calendar", "Work Calendar" wins; with only "Calendar Tasks" listed, that
        /// one is used. Without a match, nothing is added.
        /// </summary>
        public void AddSuggested()
        {
            var defaultProject = ProjectLookUp?.LookupData?.FirstOrDefault(x => x.Name.EndsWith("Calendar"))
                 ?? ProjectLookUp?.LookupData?.FirstOrDefault(x => x.Name.Contains("Calendar"));

            if (defaultProject == null)
            {
                return;
            }

            foreach (var folder in CalendarFolders)
            {
                // Folders that are already mapped keep their existing project. This check also
                // stops a duplicate entry id in the folder list from adding a second row.
                if (Data.Any(x => x.FolderEntryID == folder.EntryID))
                {
                    continue;
                }

                Data.Add(new CalendarSyncItem
                {
                    FolderEntryID = folder.EntryID,
                    ProjectId = defaultProject.Id.ToId(),
                });
            }
        }

        /// <summary>
        /// Restores the sync and time-entry flags from a freshly constructed CalendarSyncSettings.
        /// The old-event options are set to true and 30 here instead of coming from those defaults.
        /// It also empties the grid. Nothing is saved until a submit.
        /// </summary>
        public void Reset()
        {
            var settings = new CalendarSyncSettings();

            IsSyncEnabled = settings.EnableSync;
            PostTimeEntries = settings.PostTimeEntries;
            PostTimeEntriesOnlyForOccurredEvents = settings.PostTimeEntriesOnlyForOccurredEvents;
            DoNotSyncOldEvents = true;
            DaysForOldEvents = 30;
            Data.Clear();
        }

        #endregion
    }
}
