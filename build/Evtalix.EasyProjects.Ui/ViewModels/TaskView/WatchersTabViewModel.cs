/*
 * Runs the watchers tab of a task's details. BindWatchers fetches the activity's available and
 * current watchers, maps both to rows, strips current watchers from the available list and rewires
 * change handlers that refresh IamWatcher, CanAddFromDialog and CanRemoveWatchers. Watch, Unwatch,
 * AddFromDialog and RemoveWatchers branch on ActivityDetails.IsNew: an existing activity is
 * changed on the server and then fully rebound, while a new one is only edited in the local
 * collections. ActivityDetails must be set before binding, and OnDataChanged keeps the tab title
 * showing the watcher count.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Ui.ViewModels.Dialogs;
using Evtalix.EasyProjects.Ui.ViewModels.Rows;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Model;
using Evtalix.Resrces;
using Evtalix.Services;
using Caliburn.Micro;
using NLog;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public class WatchersTabViewModel : GridViewModel<UserRow>, ITaskDetailsTabViewModel
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Starts as the plain resource title; OnDataChanged rebuilds it from this title on every
        /// change to Data.
        /// </summary>
        private string _displayName = EpUiResx.WatchersTabViewModel_Title;
        private NotificationsViewModel _notificationsViewModel;
        private UserRow _selectedWatcher;
        private BindableCollection<UserRow> _selectedWatchers;
        private BindableCollection<UserRow> _availableWatchers;
        private ActivityDetails _activityDetails;
        private ConnectionMetadata _metadata;
        private int? _taskId;
        private int? _projectId;

        #region Properties

        public NotificationsViewModel NotificationsViewModel
        {
            get => _notificationsViewModel;
            set
            {
                if (Equals(_notificationsViewModel, value))
                {
                    return;
                }

                _notificationsViewModel = value;
                OnPropertyChanged(nameof(NotificationsViewModel));
            }
        }

        public UserRow SelectedWatcher
        {
            get => _selectedWatcher;
            set
            {
                if (Equals(_selectedWatcher, value))
                {
                    return;
                }

                _selectedWatcher = value;
                OnPropertyChanged(nameof(SelectedWatcher));
            }
        }

        /// <summary>
        /// Replacing the collection raises no CollectionChanged, so the guard that reads it is
        /// notified here as well.
        /// </summary>
        public BindableCollection<UserRow> SelectedWatchers
        {
            get => _selectedWatchers;
            set
            {
                if (Equals(SelectedWatchers, value))
                {
                    return;
                }

                _selectedWatchers = value;
                OnPropertyChanged(nameof(CanRemoveWatchers));
                OnPropertyChanged(nameof(SelectedWatchers));
            }
        }

        /// <summary>
        /// Notifies CanAddFromDialog too, because that guard reads this collection's count.
        /// </summary>
        public BindableCollection<UserRow> AvailableWatchers
        {
            get => _availableWatchers;
            set
            {
                if (Equals(AvailableWatchers, value))
                {
                    return;
                }

                _availableWatchers = value;
                OnPropertyChanged(nameof(CanAddFromDialog));
                OnPropertyChanged(nameof(AvailableWatchers));
            }
        }

        /// <summary>
        /// IamWatcher reads AccountInfo from these details, so a new value must refresh it.
        /// </summary>
        public ActivityDetails ActivityDetails
        {
            get => _activityDetails;
            set
            {
                if (Equals(_activityDetails, value))
                {
                    return;
                }

                _activityDetails = value;
                OnPropertyChanged(nameof(IamWatcher));
                OnPropertyChanged(nameof(ActivityDetails));
            }
        }

        public ConnectionMetadata Metadata
        {
            get => _metadata;
            set
            {
                if (Equals(_metadata, value))
                {
                    return;
                }

                _metadata = value;
                OnPropertyChanged(nameof(Metadata));
            }
        }

        public int? TaskId
        {
            get => _taskId;
            set
            {
                if (Nullable.Equals(TaskId, value))
                {
                    return;
                }

                _taskId = value;
                OnPropertyChanged(nameof(TaskId));
            }
        }

        public int? ProjectId
        {
            get => _projectId;
            set
            {
                if (Nullable.Equals(ProjectId, value))
                {
                    return;
                }

                _projectId = value;
                OnPropertyChanged(nameof(ProjectId));
            }
        }

        public int TabOrder => 20;

        public override string DisplayName
        {
            get => _displayName;
            set
            {
                if (string.Equals(_displayName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Fills the grid with two sample rows for the designer; Data is set before the base call
        /// so the base sees them.
        /// </summary>
        protected override void InitOnDesign()
        {
            var items = new BindableCollection<UserRow>
            {
                new UserRow { Name = "Jane Sample", RoleName = "Administrator" },
                new UserRow { Name = "John Sample", RoleName = string.Empty },
            };

            Data = items;

            base.InitOnDesign();
        }

        /// <summary>
        /// For example, three watchers give the title followed by " (3)", since "0" in the custom
        /// format is the digit placeholder; an empty or null Data leaves the bare title.
        /// </summary>
        protected override void OnDataChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            DisplayName = EpUiResx.WatchersTabViewModel_Title;
            if (Data is not null && Data.Count > 0)
            {
                DisplayName += Data.Count.ToString(" (0)");
            }
        }

        /// <summary>
        /// Without details nothing is bound; an activity lacking single-assignee or watcher support
        /// throws before any loading starts.
        /// </summary>
        protected override async Task OnModelBindAsync()
        {
            if (ActivityDetails is null)
            {
                return;
            }

            if (ActivityDetails is not null &&
                !ActivityDetails.IsSingleAssigneeSupported)
            {
                throw new InvalidOperationException("Single assignee is not supported by this connection.");
            }

            if (ActivityDetails is not null &&
                !ActivityDetails.IsWatchersSupported)
            {
                throw new InvalidOperationException("Watchers is not supported by this connection.");
            }

            await BindWatchers();
        }

        /// <summary>
        /// Every call creates new Data, SelectedWatchers and AvailableWatchers collections, so any
        /// earlier selection is dropped and the handlers below are attached only to the fresh
        /// instances.
        /// </summary>
        public async Task BindWatchers()
        {
            var availableWatchers = await ActivityDetails.Watchers.Available();
            AvailableWatchers = availableWatchers
                .Select(UserRow.MapRow)
                .ToBindableList();

            var watchers = await ActivityDetails.Watchers.All();
            Data = new BindableCollection<UserRow>(watchers.Select(UserRow.MapRow).ToList());
            SelectedWatchers = new BindableCollection<UserRow>();

            IncludeNewItemsData();
            // ForEach with an async lambda starts each avatar load without awaiting it, so this
            // method returns before images arrive; rows update as UserImage notifications come in.
            AvailableWatchers.ForEach(async x => await x.EnsureLoadAvatar());
            Data.ForEach(async x => await x.EnsureLoadAvatar());

            // Handlers are skipped while IsDataBinding is set, so bulk loading does not fire a
            // notification per item.
            Data.CollectionChanged += (sender, args) =>
            {
                if (IsDataBinding)
                {
                    return;
                }

                NotifyOfPropertyChange(nameof(IamWatcher));
            };

            SelectedWatchers.CollectionChanged += (sender, args) =>
            {
                if (IsDataBinding)
                {
                    return;
                }

                NotifyOfPropertyChange(nameof(CanRemoveWatchers));
            };

            AvailableWatchers.CollectionChanged += (sender, args) =>
            {
                if (IsDataBinding)
                {
                    return;
                }

                NotifyOfPropertyChange(nameof(CanAddFromDialog));
            };

            // Removal relies on the Id-based row equality, so fetched rows drop their counterparts
            // from the available list.
            AvailableWatchers.RemoveRange(Data);
            NotifyOfPropertyChange(nameof(IamWatcher));
        }

        /// <summary>
        /// True when the current user is among the stored watchers or among the rows added but not
        /// yet saved; false when there are no account details.
        /// </summary>
        public bool IamWatcher
            => ActivityDetails?.AccountInfo is not null &&
               (Data.Contains(ActivityDetails.AccountInfo.CurrentUser) ||
                NewItemsData.Contains(ActivityDetails.AccountInfo.CurrentUser));

        /// <summary>
        /// Returns early when already watching or when no account is known. An existing activity is
        /// updated on the server and rebound; a new one only gets a local row.
        /// </summary>
        public async Task Watch()
        {
            if (IamWatcher || ActivityDetails?.AccountInfo is null)
            {
                return;
            }

            Notificator.Clear();
            using (BusyWatcher.GetTicket())
            {
                if (!ActivityDetails.IsNew)
                {
                    await ActivityDetails.Watchers.Add(new[] { ActivityDetails.AccountInfo.CurrentUser });
                    await BindWatchers();
                }
                else
                {
                    Data.Add(UserRow.MapRow(ActivityDetails.AccountInfo.CurrentUser));
                }
            }

            // A freshly mapped row is enough here, since removal matches by Id.
            AvailableWatchers.Remove(UserRow.MapRow(ActivityDetails.AccountInfo.CurrentUser));
        }

        /// <summary>
        /// Replaces any user selection with just the current user, then reuses RemoveWatchers for
        /// both the server and the local path.
        /// </summary>
        public async Task Unwatch()
        {
            if (!IamWatcher)
            {
                return;
            }

            SelectedWatchers.Clear();
            SelectedWatchers.Add(UserRow.MapRow(ActivityDetails.AccountInfo.CurrentUser));
            await RemoveWatchers();
        }

        public bool CanAddFromDialog => AvailableWatchers is not null && AvailableWatchers.Count > 0;

        /// <summary>
        /// The dialog is built from the current available list and opened topmost; a false or null
        /// result leaves everything unchanged.
        /// </summary>
        public async Task AddFromDialog()
        {
            var viewModel = new SelectUserViewModel(AvailableWatchers);
            var settings = new Dictionary<string, object>
            {
                { "Topmost", true },
            };

            var selected = WindowManager.ShowDialog(viewModel, settings: settings);
            if (selected == true)
            {
                Notificator.Clear();
                using (BusyWatcher.GetTicket())
                {
                    if (!ActivityDetails.IsNew)
                    {
                        // Sends the whole selection in one call, then rebinds so Data and
                        // AvailableWatchers reflect the server state.
                        await ActivityDetails.Watchers.Add(viewModel.SelectedUsers.ToArray());
                        await BindWatchers();
                    }
                    else
                    {
                        Data.AddRange(viewModel.SelectedUsers);
                    }

                    // On the server path this runs against the collection BindWatchers just
                    // created.
                    AvailableWatchers.RemoveRange(viewModel.SelectedUsers);
                }
            }
        }

        public bool CanRemoveWatchers => SelectedWatchers is not null && SelectedWatchers.Count > 0;

        /// <summary>
        /// Selected rows go back to the available list first and are dropped from the unsaved rows
        /// by Id. With an empty selection an existing activity is still rebound.
        /// </summary>
        public async Task RemoveWatchers()
        {
            AvailableWatchers.AddRange(SelectedWatchers);
            foreach (var watcher in SelectedWatchers)
            {
                var item = NewItemsData.FirstOrDefault(x => x.Id == watcher.Id);
                if (item is not null)
                {
                    NewItemsData.Remove(item);
                }
            }

            using (BusyWatcher.GetTicket())
            {
                if (!ActivityDetails.IsNew)
                {
                    // Removes watchers one request at a time; the final rebind also replaces
                    // SelectedWatchers, clearing the selection.
                    foreach (var watcher in SelectedWatchers)
                    {
                        await ActivityDetails.Watchers.Remove(watcher);
                    }

                    await BindWatchers();
                }
                else
                {
                    Data.RemoveRange(SelectedWatchers);
                }
            }
        }

        /// <summary>
        /// Id stays as a hidden column, rows sort by Name ascending, and the avatar column is 40
        /// wide with an empty header.
        /// </summary>
        protected override void GenerateColumns(ICollection<GridColumnModel> columns)
        {
            base.GenerateColumns(columns);

            AddColumnFor(m => m.Id)
                .Hide();
            AddColumnFor(m => m.Name)
                .SortBy(SortOrder.Ascending);
            AddColumnFor(m => m.UserImage, model => model.AsAvatar())
                .SetWidth(40)
                .Header = string.Empty;
        }

        #endregion
    }
}
