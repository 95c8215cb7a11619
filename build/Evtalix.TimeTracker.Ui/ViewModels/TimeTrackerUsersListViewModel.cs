/*
 * Shows a grid of time-tracker users loaded through the users repository. On initialization the
 * toolbar is tied to this screen's lifecycle. Each model bind replaces the grid data with a fresh
 * list from LoadAll. The notifications panel that INotifyPanel requires is forwarded to the base
 * class's NotificationsViewModel.
 */
using Evtalix.Framework;
using Evtalix.Framework.Ui.Code;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.TimeTracker.Ui.Model;
using Evtalix.TimeTracker.Ui.Repository;
using Caliburn.Micro;
using System.Threading.Tasks;
using Evtalix.Framework.Ui;

namespace Evtalix.TimeTracker.Ui.ViewModels
{
    public class TimeTrackerUsersListViewModel : EnhGridViewModelBase<TimeTrackerUserModel>, INotifyPanel
    {
        private readonly TimeTrackerUsersRepository _usersRepository;
        private ToolbarViewModel _toolbarViewModel;

        public ToolbarViewModel ToolbarViewModel
        {
            get { return _toolbarViewModel; }
            set
            {
                if (Equals(_toolbarViewModel, value))
                    return;

                _toolbarViewModel = value;
                OnPropertyChanged(() => ToolbarViewModel);
            }
        }

        public TimeTrackerUsersListViewModel(TimeTrackerUsersRepository usersRepository)
        {
            _usersRepository = usersRepository;

            DisplayName = "Users";
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // ToolbarViewModel must be assigned before initialization because it is dereferenced
            // here. ConductWith makes the toolbar activate and deactivate with this screen.
            ToolbarViewModel.ConductWith(this);
        }

        protected override async Task OnModelBindAsync()
        {
            var users = await _usersRepository.LoadAll();
            // Data is replaced rather than merged, so rows from an earlier bind are discarded.
            Data = users.ToBindableList();
        }

        public override void OpenItem(TimeTrackerUserModel key)
        {
        }

        #region INotifyPanel
        NotificationsViewModel INotifyPanel.NotificationsViewModel
        {
            get { return NotificationsViewModel; }
            set { NotificationsViewModel = value; }
        }
        #endregion
    }
}
