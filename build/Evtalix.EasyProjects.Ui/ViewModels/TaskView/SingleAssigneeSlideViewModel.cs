/*
 * Lets the user pick a single assignee for a task from the users the connection offers, and tracks
 * the pick by user id. OnModelBindAsync loads the offered users through
 * ActivityDetails.SingleAssignee.Available(), maps them to UserRow, starts their avatar loads and
 * then publishes the list and the current assignee id. SelectedAssignee is computed rather than
 * stored, and it is re-announced whenever AssigneeId or AvailableAssignees changes. OnInitialize
 * watches it to set IsDataChanged. ProjectId and ActivityDetails must be set before binding, since
 * they decide between the loaded list and the empty state.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using Evtalix.EasyProjects.Ui.ViewModels.Rows;
using Evtalix.Framework;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Model;
using Evtalix.Services;
using NLog;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public class SingleAssigneeSlideViewModel : UiViewModelBase, ITaskDetailsTabViewModel
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private NotificationsViewModel _notificationsViewModel;
        public NotificationsViewModel NotificationsViewModel
        {
            get => _notificationsViewModel;
            set
            {
                if (Equals(_notificationsViewModel, value))
                    return;
                _notificationsViewModel = value;
                OnPropertyChanged(() => NotificationsViewModel);
            }
        }

        private string _assigneeId;
        public string AssigneeId
        {
            get => _assigneeId;
            set
            {
                if (string.Equals(_assigneeId, value, StringComparison.Ordinal))
                    return;

                _assigneeId = value;
                // SelectedAssignee is derived from the id, so bindings to it must be told to
                // re-read as well.
                OnPropertyChanged(() => SelectedAssignee);
                OnPropertyChanged(() => AssigneeId);
            }
        }

        public UserRow SelectedAssignee
        {
            // ToList snapshots the collection before searching. For example, with AssigneeId "7"
            // and rows with ids "3" and "7", the second row is returned, and an id with no
            // matching row gives null.
            get => AvailableAssignees.ToList().FirstOrDefault(x => AssigneeId == x.Id);
        }

        private BindableCollection<UserRow> _availableAssignees;
        public BindableCollection<UserRow> AvailableAssignees
        {
            get => _availableAssignees;
            set
            {
                // BindableCollection compares by reference, so assigning a new instance always
                // notifies, even when it holds the same rows.
                if (Equals(AvailableAssignees, value))
                    return;
                _availableAssignees = value;
                OnPropertyChanged(() => SelectedAssignee);
                OnPropertyChanged(() => AvailableAssignees);
            }
        }

        private ActivityDetails _activityDetails;
        public ActivityDetails ActivityDetails
        {
            get => _activityDetails;
            set
            {
                if (Equals(_activityDetails, value))
                    return;
                _activityDetails = value;
                OnPropertyChanged(() => ActivityDetails);
            }
        }

        private ConnectionMetadata _metadata;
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

        private int? _taskId;
        public int? TaskId
        {
            get => _taskId;
            set
            {
                // Nullable comparison treats null == null as equal, so clearing an already-null id
                // raises nothing.
                if (TaskId == value)
                    return;
                _taskId = value;
                OnPropertyChanged(() => TaskId);
            }
        }

        private int? _projectId;
        public int? ProjectId
        {
            get => _projectId;
            set
            {
                if (ProjectId == value)
                    return;
                _projectId = value;
                OnPropertyChanged(() => ProjectId);
            }
        }

        public int TabOrder => 20;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Sets IsDataChanged when the selected assignee changes, but changes that happen while
            // IsDataBinding is true leave the flag alone.
            this.IfChanged(p => p.SelectedAssignee).If(x => !IsDataBinding).Do(() =>
            {
                IsDataChanged = true;
            });
        }

        protected override async System.Threading.Tasks.Task OnModelBindAsync()
        {
            // A null ActivityDetails skips this check and falls into the empty state below.
            if (ActivityDetails != null && !ActivityDetails.IsSingleAssigneeSupported)
                throw new InvalidOperationException(
                    "Single assignee is not supported by this connection.");

            // Without a project or activity details, the list and the selection are both cleared,
            // so the view shows no choices and nothing selected.
            if (ProjectId.IsEmptyOrNullId() || ActivityDetails == null)
            {
                AssigneeId = null;
                AvailableAssignees = new BindableCollection<UserRow>();
                return;
            }

            var available = (await ActivityDetails.SingleAssignee.Available())
                .Select(UserRow.MapRow)
                .ToList();

            // The async lambdas are not awaited, so the rows are published before their avatars
            // finish loading.
            available.ForEach(async x => await x.EnsureLoadAvatar());
            // The list is assigned before the id so that, when AssigneeId notifies,
            // SelectedAssignee can find the matching row. An activity with no current assignee
            // leaves the selection null.
            AvailableAssignees = available.ToBindableList();
            AssigneeId = ActivityDetails.Activity.SingleAssignee?.Id;
        }
    }
}
