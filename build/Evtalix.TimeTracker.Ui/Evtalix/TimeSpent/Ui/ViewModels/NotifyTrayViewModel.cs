/*
 * Backs the tray icon. ShowTaskBarIcon reads and writes the IsShowIcon setting directly, and
 * OnInitialize re-raises its notification whenever that setting changes elsewhere; the
 * subscription is disposed through Handlers. OpenTimeSheet publishes ShowTimeSheetWindowEvent on
 * the UI thread.
 */
using Evtalix.Framework;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Ui;
using Evtalix.TimeSpent.Ui.Properties;
using Caliburn.Micro;

namespace Evtalix.TimeSpent.Ui.ViewModels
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
			// No backing field is used, and the setter changes the setting without saving it.
			get { return TimeSpentSettings.Default.IsShowIcon; }
			set
			{
				if (ShowTaskBarIcon == value) return;
				TimeSpentSettings.Default.IsShowIcon = value;
				NotifyOfPropertyChange(nameof(ShowTaskBarIcon));
			}
		}

		public NotifyTrayViewModel() : base(true)
		{
			ActiveTimersViewModel = new ActiveTimersViewModel();
		}


		public NotifyTrayViewModel(IEventAggregator eventAggregator)
		{
			_eventAggregator = eventAggregator;

		}

		protected override void OnInitialize()
		{
			
			// With the injected constructor, ActiveTimersViewModel must be assigned before
			// initialization, or this call gets null.
			ActiveTimersViewModel.DeactivateWith(this);

			TimeSpentSettings.Default.IfChanged(x => x.IsShowIcon)
				.Do(() => NotifyOfPropertyChange(() => ShowTaskBarIcon))
				.DisposeWith(Handlers);

			base.OnInitialize();
		}

		public void OpenTimeSheet()
		{
			// Works only after the injected constructor has run, since the parameterless one
			// leaves _eventAggregator null.
			_eventAggregator.BeginPublishOnUIThread(new ShowTimeSheetWindowEvent());
		}
	}
}
