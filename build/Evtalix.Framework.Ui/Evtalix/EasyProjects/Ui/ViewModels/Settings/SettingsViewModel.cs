/*
 * Shows the injected settings tabs, ordered by TabOrder, as Items and activates the first one. It
 * tracks unsaved changes by asking every tab for IsChangedSettings and re-raising
 * IsSettingsChanged and CanSave whenever a tab reports a change. Save submits only the changed
 * tabs in parallel, then sets IsSaved and closes; Cancel sets IsCancel and closes. On close,
 * OnDeactivate skips the prompt when either flag is set and otherwise asks whether to save pending
 * changes. Save and ResetToDefault hold a busy ticket and report failures through Notificator.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Resrces;
using Caliburn.Micro;

namespace Evtalix.EasyProjects.Ui.ViewModels.Settings
{
    public class SettingsViewModel : ViewModelBaseOneActive,INotifyPanel
    {
        private readonly List<ISettingsTabViewModel> _settingsTabs;
        private readonly ISoftwareService _softwareService;
        private readonly IWindowManager _windowManager;
        private readonly IEventAggregator _eventAggregator;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private NotificationsViewModel _notificationsViewModel;

        /// <summary>
        ///     Контейнер для уведомлений
        /// </summary>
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


        public SettingsViewModel(ISoftwareService softwareService, IWindowManager windowManager,
            IEventAggregator eventAggregator, IEnumerable<ISettingsTabViewModel> settingsTabs)
        {
            // Enumerates the injected sequence once, so later queries and subscriptions all work
            // on the same tab instances.
            _settingsTabs = settingsTabs.ToList();
            _softwareService = softwareService;
            _windowManager = windowManager;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// for designer
        /// </summary>
        protected SettingsViewModel()
        {
        }

        private bool _isCancel;
        public bool IsCancel
        {
            get => _isCancel;
            set
            {
                if (_isCancel == value)
                    return;
                _isCancel = value;
                OnPropertyChanged(() => IsCancel);
            }
        }

        private bool _isSaved;
        public bool IsSaved
        {
            get => _isSaved;
            set
            {
                if (_isSaved == value)
                    return;
                _isSaved = value;
                OnPropertyChanged(() => IsSaved);
            }
        }

        /// <summary>
        /// Max over bools is true when any tab has changes, e.g. [false, true, false] gives true;
        /// DefaultIfEmpty makes an empty tab list give false instead of letting Max throw.
        /// </summary>
        public bool IsSettingsChanged =>
            _settingsTabs.Select(t => t.IsChangedSettings).DefaultIfEmpty(false).Max();

        public void Cancel()
        {
            IsCancel = true;
            TryClose();
        }

        public async Task CheckForUpdates() => await _softwareService.CheckForUpdatesClick();

        public void ResetToDefault()
        {
            // The ticket is disposed when the block exits, including after a caught exception.
            using (BusyWatcher.GetTicket())
            {
                try
                {
                    _logger.Debug("Reset settings.");
                    Notificator.Clear();

                    var result = _windowManager.ShowDialog(new ConfirmationBoxViewModel()
                    {
                        Message = EpUiResx.ConfirmationBoxViewModel_ResetToDefault
                    });

                    // ShowDialog returns a nullable bool, so only an explicit true resets
                    // anything; only the active tab is reset, and nothing happens if the active
                    // item is not a settings tab.
                    if (result == true && ActiveItem is ISettingsTabViewModel tab)
                        tab.Reset();
                }
                catch (Exception exc)
                {
                    Notificator.AddException(exc);
                }
            }
        }

        /// <summary>
        /// Always enabled; Save checks IsSettingsChanged itself.
        /// </summary>
        public bool CanSave => true;

        /// <summary>
        /// Метод сработает только в случае, когда хотябы одна настройка в одном из табов будет изменена
        /// </summary>
        /// <returns></returns>
        public async Task Save()
        {
            using (BusyWatcher.GetTicket())
            {
                try
                {
                    Notificator.Clear();

                    // Closing here leaves IsSaved false, but OnDeactivate then finds no changes
                    // and closes without a prompt.
                    if(!IsSettingsChanged) // на случай, когда кнопка случайно стала активной
                    {
                        TryClose();
                        return;
                    }

                    // Each changed tab's SubmitModelAsync is started and awaited together; if any
                    // submission faults, the await rethrows, the catch below reports it, IsSaved
                    // stays false and the view stays open.
                    await Task.Run(async () => await Task.WhenAll(_settingsTabs.Where(s => s.IsChangedSettings).ToList()
                        .Select(t => t.SubmitModelAsync())));

                    IsSaved = true;
                    _logger.Debug("Settings saved.");
                    TryClose();
                }
                catch (Exception exc)
                {
                    Notificator.AddException(exc);
                }
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // Deactivation without closing passes straight through with no prompt.
            if (!close)
            {
                base.OnDeactivate(false);
                return;
            }

            // An explicit save or cancel has already settled the changes, so close without asking.
            if (IsSaved || IsCancel)
            {
                base.OnDeactivate(true);
                return;
            }

            if (IsSettingsChanged)
            {
                var confirmationBox = new ConfirmationBoxViewModel
                {
                    Title = EpUiResx.SettingsView_QuestionSave_Title,
                    Message = EpUiResx.SettingsView_QuestionSave
                };
                var result = _windowManager.ShowDialog(confirmationBox);

                if (result == true)
                {
                    // Save is started but not awaited, so the base close below runs while saving
                    // continues; a faulted save task is only logged.
                    Save().ContinueWith(t => _logger.Error("Saving settings error", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
                }
            }

            // Reached whatever the answer, so answering no closes the view and drops the unsaved
            // changes.
            base.OnDeactivate(true);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.Settings);
            DisplayName = EpUiResx.SettingsView_DisplayName;

            // Clearing first keeps Items holding exactly the injected tabs.
            Items.Clear();
            // Cast throws InvalidCastException if any tab is not a ViewModelBase.
            _settingsTabs
                .OrderBy(x => x.TabOrder)
                .Cast<ViewModelBase>()
                .ToList()
                .ForEach(Items.Add);

            // The handler passed to Do raises change notifications for IsSettingsChanged and
            // CanSave, so bindings re-read them when a tab's change state moves.
            _settingsTabs.ForEach(tab =>
                tab.IfChanged(t => t.IsChangedSettings)
                .Do(t =>
                {
                    NotifyOfPropertyChange(() => IsSettingsChanged);
                    NotifyOfPropertyChange(() => CanSave);
                }));
            // First throws InvalidOperationException when no tabs were injected.
            ActivateItem(Items.First());
        }
    }
}
