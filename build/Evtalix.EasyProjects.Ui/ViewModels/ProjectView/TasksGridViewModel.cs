/*
 * Shows a project's tasks in a grid and reloads them on task events. Loading goes through
 * OnModelBindAsync. For a project with an id, it fetches all tasks, keeps only the current user's
 * tasks when ShowOnlyMyTasks is on, and replaces Data. A project with an empty id gets an empty
 * list and a disabled grid. Toggling ShowOnlyMyTasks, removing tasks or receiving a
 * TaskNotifyEventBase triggers a reload, and each data change rewrites DisplayName with the row
 * count. Adding and opening tasks publish events on the aggregator instead of opening views here.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Model;
using Evtalix.Services;
using Evtalix.Services.Events;
using Evtalix.Resrces;
using Caliburn.Micro;
using IEventAggregator = Caliburn.Micro.IEventAggregator;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels.ProjectView
{
    public class TasksGridViewModel : GridViewModel<Activity>, INotifyPanel, IHandle<TaskNotifyEventBase>
    {
        private readonly IWindowManager _windowManager;
        private readonly IEventAggregator _eventAggregator;

        private ProjectDetails _projectDetails;
        private ConnectionMetadata _metadata;
        private bool _showOnlyMyTasks;
        private BindableCollection<Activity> _selectedActivities;
        private DelegateCommand<Activity> _openActivityCommand;
        private NotificationsViewModel _notificationsViewModel;

        public ProjectDetails ProjectDetails
        {
            get => _projectDetails;
            set
            {
                if (Equals(_projectDetails, value))
                    return;
                _projectDetails = value;

                // IsNew and IsEnabled are computed from ProjectDetails, so their change is
                // announced together with it.
                OnPropertyChanged(nameof(IsNew));
                OnPropertyChanged(nameof(IsEnabled));
                OnPropertyChanged(nameof(ProjectDetails));
            }
        }

        public ConnectionMetadata Metadata
        {
            get => _metadata;
            set
            {
                if(Equals(_metadata, value))
                    return;
                _metadata = value;

                OnPropertyChanged(nameof(Metadata));
            }
        }

        public bool ShowOnlyMyTasks
        {
            get => _showOnlyMyTasks;
            set
            {
                if (_showOnlyMyTasks == value) 
                    return;

                _showOnlyMyTasks = value;

                OnPropertyChanged(nameof(ShowOnlyMyTasks));
            }
        }

        /// <summary>
        /// The grid is disabled exactly while IsNew is true.
        /// </summary>
        public override bool IsEnabled => !IsNew;

        /// <summary>
        /// IsNew is true only for a project whose id is empty. With no ProjectDetails it is false,
        /// so the grid counts as enabled before any project is assigned.
        /// </summary>
        public bool IsNew => ProjectDetails != null && ProjectDetails.Project.Id.IsEmptyId();

        public BindableCollection<Activity> SelectedActivities
        {
            get => _selectedActivities;
            set
            {
                if(Equals(SelectedActivities, value))
                    return;

                _selectedActivities = value;

                OnPropertyChanged(nameof(SelectedActivities));
            }
        }

        public DelegateCommand<Activity> OpenActivityCommand
        {
            get => _openActivityCommand;
            set
            {
                if(Equals(OpenActivityCommand, value))
                    return;
                _openActivityCommand = value;

                OnPropertyChanged(nameof(OpenActivityCommand));
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Reloads the grid on each change of ShowOnlyMyTasks. The subscription is added to
            // Handlers for disposal.
            this.IfChanged(p => p.ShowOnlyMyTasks)
                .Do(v =>
                {
                    BeginRefreshData();
                })
                .DisposeWith(Handlers);

            // Rows are opened through this command, which calls OpenTaskDetails with the clicked
            // activity.
            OpenActivityCommand = new DelegateCommand<Activity>(OpenTaskDetails);
        }

        protected override void OnDataChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Resets to the base title before appending the count, so repeated changes do not
            // stack suffixes. For example, 3 rows give the title followed by " (3)", and a null or
            // empty Data leaves the plain title.
            DisplayName = EpUiResx.TasksGridViewModel_DisplayName;
            if (Data != null && Data.Count > 0)
            {
                DisplayName += Data.Count().ToString(" (0)");
            }
        }

        protected override async Task OnModelBindAsync()
        {
            if (!IsNew)
            {
                // Fetches every task of the project and filters on the client by each activity's
                // IsCurrentUserAssignee flag.
                var activities = await ProjectDetails.Tasks.All();
                if (ShowOnlyMyTasks)
                {
                    activities = activities.Where(x => x.IsCurrentUserAssignee).ToList();
                }
                Data = new BindableCollection<Activity>(activities);
            }
            else
            {
                Data = new BindableCollection<Activity>();
            }

            // When the metadata's TaskAssigneeRole flag is set, the single-assignee column is
            // hidden. Otherwise its visibility is left as set elsewhere.
            if (Metadata.TaskAssigneeRole)
            {
                Column<User>(m => m.SingleAssignee).SetVisible(false);
            }
        }

        protected override void GenerateColumns(System.Collections.Generic.ICollection<GridColumnModel> columns)
        {
            base.GenerateColumns(columns);

            // Columns are added in this order. Id and PriorityName are added but hidden, Name gets
            // width 150, and Progress is shown as a percentage.
            AddColumnFor(m => m.Id).Hide();
            AddColumnFor(m => m.TaskTypeName);
            AddColumnFor(m => m.Name).SetWidth(150);

            AddColumnFor(m => m.Progress).ColumnType = GridColumnType.Percent;
            AddColumnFor(m => m.TaskStatusName);
            AddColumnFor(m => m.PriorityName).Hide();

            // The assignee column is created hidden and placed at index 7 explicitly.
            AddColumnFor(m => m.SingleAssignee).SetVisible(false).Index = 7;
        }

        public void AddNewTask()
        {
            try
            {

                // Only publishes a request carrying the project's id and name. Any exception while
                // building or publishing it, such as from a null ProjectDetails, is caught and
                // reported through Notificator instead of propagating.
                _eventAggregator.PublishOnCurrentThread(new ShowNewActivityEvent
                {
                    ProjectId = ProjectDetails.Project.Id.ToId(),
                    ProjectName = ProjectDetails.Project.Name
                });
            }
            catch (Exception ex)
            {
                Notificator.AddException(ex);
            }
        }


        public async void RemoveTasks()
        {
            try
            {
                ConfirmationBoxViewModel modal = new ConfirmationBoxViewModel
                {
                    Title = EpUiResx.ConfirmationBox_DeleteActivities_Title,
                    Message = EpUiResx.ConfirmationBox_DeleteActivities_Message,
                };
                // Nothing is deleted unless the dialog returns true; both false and null leave the
                // tasks in place.
                bool? result = _windowManager.ShowDialog(modal);
                if (result == true)
                {
                    // Deletes one task at a time, awaiting each. If a deletion throws, the loop
                    // stops, the selection is not cleared, no reload happens, and the error goes
                    // to Notificator.
                    foreach (var activity in SelectedActivities)
                    {
                        await ProjectDetails.Tasks.Delete(activity);
                    }
                    SelectedActivities.Clear();
                    // The selection is cleared first, then the grid reloads so the deleted rows
                    // drop out.
                    await RefreshData();
                }
            }
            catch (Exception ex)
            {
                Notificator.AddException(ex);
            }
        }

        public bool IsActivitiesSelected()
        {
            // True when at least one row is selected.
            return SelectedActivities.Count > 0;
        }

        internal TasksGridViewModel() { }

        /// <summary>
        /// Starts with an empty selection and the my-tasks filter on, so loads show only the
        /// current user's tasks until the user turns the filter off.
        /// </summary>
        public TasksGridViewModel(IWindowManager windowManager, IEventAggregator eventAggregator)
        {
            _windowManager = windowManager;
            _eventAggregator = eventAggregator;

            SelectedActivities = new BindableCollection<Activity>();
            ShowOnlyMyTasks = true;

            DisplayName = EpUiResx.TasksGridViewModel_DisplayName;
        }

        public NotificationsViewModel NotificationsViewModel
        {
            get => _notificationsViewModel;
            set
            {
                if(Equals(_notificationsViewModel, value))
                    return;
                _notificationsViewModel = value;

                OnPropertyChanged(nameof(NotificationsViewModel));
            }
        }


        private void OpenTaskDetails(Activity activity)
        {
            // Opening is left to whatever handles ShowActivityEvent; this method is the target of
            // OpenActivityCommand.
            _eventAggregator.PublishOnCurrentThread(new ShowActivityEvent
            {
                Activity = activity
            });
        }

        public void Handle(TaskNotifyEventBase message)
        {
            // Any task notification starts a full reload on a thread-pool thread. The task is not
            // awaited, so Handle returns before the reload finishes.
            Task.Run(() => RefreshData());
        }

    }
}
