/*
 * Backs the TimeSpent toolbar with command and flag properties that the view binds to; each setter
 * skips equal values and raises a change notification. The public constructor stores the event
 * aggregator and window manager. OnInitialize then subscribes to the aggregator and creates every
 * command, so the command properties stay null until the view model is initialized. Each command
 * either opens a dialog or window for a view model resolved from IoC at click time, or publishes
 * an event on the UI thread for another part of the application to handle.
 */
using Evtalix.Framework.Events;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Common;
using Caliburn.Micro;

namespace Evtalix.TimeSpent.Ui.ViewModels
{
    public class ToolbarViewModel : ViewModelBase
    {
        #region Fields

        private readonly IEventAggregator _eventAggregator;
        private readonly IWindowManager _windowManager;
        private DelegateCommand _openAbout;
        private DelegateCommand _openOptions;
        private DelegateCommand _openHelp;
        private DelegateCommand _openReportABug;
        private DelegateCommand _openLicense;
        private DelegateCommand _backCommand;
        /// <summary>
        /// HasOptions starts true in both constructors, while DisplayBackButton and
        /// OptionsButtonIsChecked start false.
        /// </summary>
        private bool _hasOptions;
        private bool _displayBackButton;
        private bool _optionsButtonIsChecked;

        #endregion

        #region Properties

        public DelegateCommand OpenAbout
        {
            get { return _openAbout; }
            set
            {
                if (_openAbout == value) return;
                _openAbout = value;
                this.NotifyOfPropertyChange(() => OpenAbout);
            }
        }

        public DelegateCommand OpenOptions
        {
            get { return _openOptions; }
            set
            {
                if (_openOptions == value) return;
                _openOptions = value;
                this.NotifyOfPropertyChange(() => OpenOptions);
            }
        }

        public DelegateCommand OpenHelp
        {
            get { return _openHelp; }
            set
            {
                if (_openHelp == value) return;
                _openHelp = value;
                this.NotifyOfPropertyChange(() => OpenHelp);
            }
        }

        public DelegateCommand OpenReportABug
        {
            get { return _openReportABug; }
            set
            {
                if (_openReportABug == value) return;
                _openReportABug = value;
                this.NotifyOfPropertyChange(() => OpenReportABug);
            }
        }

        public DelegateCommand OpenLicense
        {
            get { return _openLicense; }
            set
            {
                if (_openLicense == value) return;
                _openLicense = value;
                this.NotifyOfPropertyChange(() => OpenLicense);
            }
        }

        public DelegateCommand BackCommand
        {
            get { return _backCommand; }
            set
            {
                if (_backCommand == value) return;
                _backCommand = value;
                this.NotifyOfPropertyChange(() => BackCommand);
            }
        }

        public bool HasOptions
        {
            get { return _hasOptions; }
            set
            {
                if (_hasOptions == value) return;
                _hasOptions = value;
                this.NotifyOfPropertyChange(() => HasOptions);
            }
        }

        public bool DisplayBackButton
        {
            get { return _displayBackButton; }
            set
            {
                if (_displayBackButton == value) return;
                _displayBackButton = value;
                this.NotifyOfPropertyChange(() => DisplayBackButton);
            }
        }

        public bool OptionsButtonIsChecked
        {
            get { return _optionsButtonIsChecked; }
            set
            {
                if (_optionsButtonIsChecked == value) return;
                _optionsButtonIsChecked = value;
                this.NotifyOfPropertyChange(() => OptionsButtonIsChecked);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Passes true to the base constructor and sets only HasOptions; with this constructor both
        /// service fields stay null.
        /// </summary>
        protected ToolbarViewModel() : base(true)
        {
            HasOptions = true;
        }

        public ToolbarViewModel(IEventAggregator eventAggregator, IWindowManager windowManager)
        {
            _eventAggregator = eventAggregator;
            _windowManager = windowManager;
            HasOptions = true;
            DisplayBackButton = false;
        }

        #endregion

        #region ViewModelBase Members

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Subscribe message
            _eventAggregator.Subscribe(this);

            // Commands are assigned through their properties so that the change notification lets
            // bindings created before initialization pick up the new instances.
            OpenAbout = new DelegateCommand();
            // About and License open modally through ShowDialog, which blocks until closed; Help
            // opens as a separate, non-modal window through ShowWindow.
            OpenAbout.Subscribe(o => _windowManager.ShowDialog(IoC.Get<AboutViewModel>()));

            OpenOptions = new DelegateCommand();
            // Options opens nothing itself: it queues a ShowTimeSpentSettingsEvent onto the UI
            // thread with BeginPublishOnUIThread, which returns before any handler runs.
            OpenOptions.Subscribe(o => _eventAggregator.BeginPublishOnUIThread(new ShowTimeSpentSettingsEvent()));

            OpenHelp = new DelegateCommand();
            OpenHelp.Subscribe(o => _windowManager.ShowWindow(IoC.Get<HelpViewModel>()));

            OpenLicense = new DelegateCommand();
            OpenLicense.Subscribe(o => _windowManager.ShowDialog(IoC.Get<LicenseViewModel>()));

            OpenReportABug = new DelegateCommand();
            // Bug reports follow the same path as Options, sent as a ReportABugRequest message.
            OpenReportABug.Subscribe(o => _eventAggregator.BeginPublishOnUIThread(new ReportABugRequest()));

            // Created without a subscriber in this class.
            BackCommand = new DelegateCommand();
        }

        #endregion
    }
}
