/*
 * Backs the tray icon by holding the active-timers child view model, exposing the icon-visibility
 * setting as a bindable property, and publishing an event to request the time sheet window. The
 * child is created in the constructor and tied to this model's deactivation when it is
 * initialized.
 */
using Evtalix.Framework;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Ui;
using Caliburn.Micro;
using Evtalix.TimeTracker.Ui.Properties;

namespace Evtalix.TimeTracker.Ui.ViewModels
{
    public class NotifyTrayViewModel : ViewModelBase
    {
        private readonly IEventAggregator _eventAggregator;

        private ActiveTimersViewModel _activeTimersViewModel;
        public ActiveTimersViewModel ActiveTimersViewModel
        {
            get => _activeTimersViewModel;
            set
            {
                if (_activeTimersViewModel == value) return;
                _activeTimersViewModel = value;
                NotifyOfPropertyChange(nameof(ActiveTimersViewModel));
            }
        }

        public bool ShowTaskBarIcon
        {
            get => TimeTrackerSettings.Default.IsShowIcon;
            set
            {
                // There is no backing field, so the settings object is the only store. The
                // equality check skips writes that would only raise a redundant notification.
                if (ShowTaskBarIcon == value) return;
                TimeTrackerSettings.Default.IsShowIcon = value;
                NotifyOfPropertyChange(nameof(ShowTaskBarIcon));
            }
        }

        public NotifyTrayViewModel()
            : base(true)
        {
            ActiveTimersViewModel = new ActiveTimersViewModel();
        }

        public NotifyTrayViewModel(IEventAggregator eventAggregator, TimeTrackerStore store, IEntryService entryService)
        {
            _eventAggregator = eventAggregator;
            ActiveTimersViewModel = new ActiveTimersViewModel(store, entryService);
        }

        protected override void OnInitialize()
        {
            ActiveTimersViewModel.DeactivateWith(this);

            // Raises ShowTaskBarIcon again when the setting changes by any other path; the
            // subscription is disposed with Handlers.
            TimeTrackerSettings.Default.IfChanged(x => x.IsShowIcon).Do(() => NotifyOfPropertyChange(() => ShowTaskBarIcon)).DisposeWith(Handlers);

            base.OnInitialize();
        }

        public void OpenTimeSheet()
        {
            // Publishes on the UI thread without waiting, so this returns before subscribers run.
            _eventAggregator.BeginPublishOnUIThread(new ShowTimeSheetWindowEvent());
        }

    }
    
}
