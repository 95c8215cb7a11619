/*
 * Backs a toolbar with bindable commands and flags for its About, Options, Help, Report-a-bug,
 * License and Back buttons. The public constructor receives an event aggregator and a window
 * manager. OnInitialize then registers this object with the aggregator and creates each command.
 * It wires each one either to open a view model resolved from the IoC container through the window
 * manager, or to publish an event on the UI thread. The commands stay null until OnInitialize
 * runs, and views see them once their setters raise change notifications.
 */
using System;
using Evtalix.Framework.Events;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Common;
using Caliburn.Micro;

namespace Evtalix.TimeTracker.Ui.ViewModels 
{
    public class ToolbarViewModel : ViewModelBase 
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// These command fields are assigned only in OnInitialize and are null before it.
        /// </summary>
        private DelegateCommand mOpenAbout;
        private DelegateCommand mOpenOptions;
        private DelegateCommand mOpenHelp;
        private DelegateCommand mOpenReportABug;
        private DelegateCommand mOpenLicense;
        private DelegateCommand mBackCommand;
        private bool mHasOptions;
        private bool mDisplayBackButton;
        private bool mOptionsButtonIsChecked;

        public DelegateCommand OpenAbout
        {
            get { return mOpenAbout; }
            set
            {
                // Equals uses the command's own equality, which is reference equality unless the
                // type overrides it, so reassigning the same instance raises no notification.
                if (Equals(mOpenAbout, value)) return;
                mOpenAbout = value;
                OnPropertyChanged(nameof(OpenAbout));
            }
        }

        public DelegateCommand OpenOptions
        {
            get { return mOpenOptions; }
            set
            {
                if (Equals(mOpenOptions, value)) return;
                mOpenOptions = value;
                OnPropertyChanged(nameof(OpenOptions));
            }
        }

        public DelegateCommand OpenHelp
        {
            get { return mOpenHelp; }
            set
            {
                if (Equals(mOpenHelp, value)) return;
                mOpenHelp = value;
                OnPropertyChanged(nameof(OpenHelp));
            }
        }

        public DelegateCommand OpenReportABug
        {
            get { return mOpenReportABug; }
            set
            {
                if (Equals(mOpenReportABug, value)) return;
                mOpenReportABug = value;
                OnPropertyChanged(nameof(OpenReportABug));
            }
        }

        public DelegateCommand OpenLicense
        {
            get { return mOpenLicense; }
            set
            {
                if (Equals(mOpenLicense, value)) return;
                mOpenLicense = value;
                OnPropertyChanged(nameof(OpenLicense));
            }
        }

        public DelegateCommand BackCommand
        {
            get { return mBackCommand; }
            set
            {
                if (Equals(mBackCommand, value)) return;
                mBackCommand = value;
                OnPropertyChanged(nameof(BackCommand));
            }
        }

        public bool HasOptions
        {
            get { return mHasOptions; }
            set
            {
                if (mHasOptions == value)
                    return;
                mHasOptions = value;
                OnPropertyChanged(nameof(HasOptions));
            }
        }

        public bool DisplayBackButton
        {
            get { return mDisplayBackButton; }
            set
            {
                if (mDisplayBackButton == value)
                    return;
                mDisplayBackButton = value;
                OnPropertyChanged(nameof(DisplayBackButton));
            }
        }

        public bool OptionsButtonIsChecked
        {
            get { return mOptionsButtonIsChecked; }
            set
            {
                if (mOptionsButtonIsChecked == value)
                    return;
                mOptionsButtonIsChecked = value;
                OnPropertyChanged(nameof(OptionsButtonIsChecked));
            }
        }

        /// <summary>
        /// Passes true to the base view model and sets only HasOptions. Neither the aggregator nor
        /// the window manager is assigned on this path.
        /// </summary>
        protected ToolbarViewModel()
            : base(true)
        {
            HasOptions = true;
        }


        public ToolbarViewModel(IEventAggregator eventAggregator, IWindowManager windowManager)
        {
            _eventAggregator = eventAggregator;
            _windowManager = windowManager;
            HasOptions = true;
            // False is already the field default, so this assignment hits the early return and
            // raises no notification. HasOptions above does notify because it changes from false
            // to true.
            DisplayBackButton = false;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Registers this instance with the aggregator before the commands are built.
            _eventAggregator.Subscribe(this);
            OpenAbout = new DelegateCommand();
            // ShowDialog opens the About view modally. Help below uses ShowWindow and opens
            // without blocking, and License is again a modal dialog.
            OpenAbout.Subscribe(o => _windowManager.ShowDialog(IoC.Get<AboutViewModel>()));
            OpenOptions = new DelegateCommand();
            // Options opens no window itself. It publishes a ShowTimeTrackerSettingsEvent, queued
            // onto the UI thread, and subscribers of the aggregator decide what to show.
            // Report-a-bug works the same way with a ReportABugRequest.
            OpenOptions.Subscribe(o => _eventAggregator.BeginPublishOnUIThread(new ShowTimeTrackerSettingsEvent()));
            OpenHelp = new DelegateCommand();
            OpenHelp.Subscribe(o => _windowManager.ShowWindow(IoC.Get<HelpViewModel>()));
            OpenLicense = new DelegateCommand();
            OpenLicense.Subscribe(o => _windowManager.ShowDialog(IoC.Get<LicenseViewModel>()));
            OpenReportABug = new DelegateCommand();
            OpenReportABug.Subscribe(o => _eventAggregator.BeginPublishOnUIThread(new ReportABugRequest()));
            // Back is created here but gets no subscriber in this method.
            BackCommand = new DelegateCommand();
        }
    }
}
