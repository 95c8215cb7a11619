/*
 * Holds the notifications shown to the user, in two lists: ordinary entries, deduplicated by level
 * and message, and special entries, kept one per SpecialNotify type. It also holds the commands
 * that act on them. ProcessNotification is the entry point: it reports each notification to
 * telemetry, then files it into Events or SpecialEvents, giving special entries their text from
 * resources. The commands are built in OnInitialize rather than in a constructor, so they are null
 * until the screen is initialized. The update download state is copied between this instance and
 * the static SoftwareService flags, and the update button's availability is derived from both
 * local flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Evtalix.Framework.Common;
using Evtalix.Framework.Core;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Events;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Resrces;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Framework.Ui.ViewModels.Framework
{
	public class NotificationsViewModel : Screen, ITabItem
	{
		private readonly IWebBrowserService _webBrowserService;
		private readonly ILicenseService _licenseService;
		private readonly ISettingsProvider _settingsProvider;
		private readonly ISoftwareService _softwareService;
		private readonly IProductInfo _info;

		private DelegateCommand _openSettings;

		public DelegateCommand OpenSettings
		{
			get
			{
				return _openSettings;
			}
			set
			{
				if (Equals(_openSettings, value))
				{
					return;
				}
				_openSettings = value;
				OnPropertyChanged(() => OpenSettings);
			}
		}

		private DelegateCommand _openActivateWindow;

		public DelegateCommand OpenActivateWindow
		{
			get
			{
				return _openActivateWindow;
			}
			set
			{
				if (Equals(_openActivateWindow, value))
				{
					return;
				}
				_openActivateWindow = value;
				OnPropertyChanged(() => OpenActivateWindow);
			}
		}

		private DelegateCommand _openGetFreeTrialWindow;

		public DelegateCommand OpenGetFreeTrialWindow
		{
			get
			{
				return _openGetFreeTrialWindow;
			}
			set
			{
				if (Equals(_openGetFreeTrialWindow, value))
				{
					return;
				}
				_openGetFreeTrialWindow = value;
				OnPropertyChanged(() => OpenGetFreeTrialWindow);
			}
		}

        private DelegateCommand _reportABugCommand;

        public DelegateCommand ReportABugCommand
        {
            get
            {
                return _reportABugCommand;
            }
            set
            {
                if (Equals(_reportABugCommand, value))
                {
                    return;
                }
                _reportABugCommand = value;
                OnPropertyChanged(() => ReportABugCommand);
            }
        }

        private DelegateCommand _openLinkCommand;

		public DelegateCommand OpenLinkCommand
		{
			get
			{
				return _openLinkCommand;
			}
			set
			{
				if (Equals(_openLinkCommand, value))
				{
					return;
				}
				_openLinkCommand = value;
				OnPropertyChanged(() => OpenLinkCommand);
			}
		}

		private DelegateCommand _dismissUpdateCommand;
		public DelegateCommand DismissUpdateCommand
		{
			get
			{
				return _dismissUpdateCommand;
			}
			set
			{
				if (Equals(_dismissUpdateCommand, value))
				{
					return;
				}
				_dismissUpdateCommand = value;
				OnPropertyChanged(() => DismissUpdateCommand);
			}
		}

		private DelegateCommand _downloadUpdateCommand;

		public DelegateCommand DownloadUpdateCommand
		{
			get
			{
				return _downloadUpdateCommand;
			}
			set
			{
				if (Equals(_downloadUpdateCommand, value))
				{
					return;
				}
				_downloadUpdateCommand = value;
				OnPropertyChanged(() => DownloadUpdateCommand);
			}
		}

		private DelegateCommand _orderCommand;

		public DelegateCommand OpenDetailsForOrderCommand
		{
			get
			{
				return _orderCommand;
			}
			set
			{
				if (Equals(_orderCommand, value))
				{
					return;
				}
				_orderCommand = value;
				OnPropertyChanged(() => OpenDetailsForOrderCommand);
			}
		}

		private DelegateCommand _openClientPortalCommand;

		public DelegateCommand OpenClientPortalCommand
		{
			get
			{
				return _openClientPortalCommand;
			}
			set
			{
				if (Equals(_openClientPortalCommand, value))
				{
					return;
				}
				_openClientPortalCommand = value;
				OnPropertyChanged(() => OpenClientPortalCommand);
			}
		}

		/// <summary>
		/// Ordinary notifications. ProcessNotification and Clear change this list while holding
		/// _eventsLock.
		/// </summary>
		private BindableCollection<NotificationData> _events;
		public BindableCollection<NotificationData> Events
		{
			get
			{
				return _events;
			}
			protected set
			{
				if (Equals(Events, value))
				{
					return;
				}
				_events = value;
				OnPropertyChanged(() => Events);
			}
		}

		/// <summary>
		/// Holds at most one entry per SpecialNotify type, a rule enforced by ProcessNotification.
		/// </summary>
		private BindableCollection<NotificationData> _specialEvents;
		public BindableCollection<NotificationData> SpecialEvents
		{
			get
			{
				return _specialEvents;
			}
			protected set
			{
				if (Equals(SpecialEvents, value))
				{
					return;
				}
				_specialEvents = value;
				OnPropertyChanged(() => SpecialEvents);
			}
		}

		/// <summary>
		/// The most recent ordinary notification. It is set even when that notification was a
		/// duplicate and so was not added; Clear and ClearAll reset it to null.
		/// </summary>
		private NotificationData _lastEvent;
		public NotificationData LastEvent
		{
			get
			{
				return _lastEvent;
			}
			protected set
			{
				if (Equals(_lastEvent, value))
				{
					return;
				}
				_lastEvent = value;
				OnPropertyChanged(() => LastEvent);
			}
		}

		private bool _hasEvents;
		public bool HasEvents
		{
			get
			{
				return _hasEvents;
			}
			set
			{
				if (_hasEvents == value)
				{
					return;
				}
				_hasEvents = value;
				OnPropertyChanged(() => HasEvents);
			}
		}
		/// <summary>
		/// Guards Events during the duplicate check and add in ProcessNotification and during the
		/// clear in Clear.
		/// </summary>
		private object _eventsLock = new object();

		/// <summary>
		/// Fills sample data only in design mode and throws otherwise, so at run time only the
		/// service constructor can create this view model.
		/// </summary>
		public NotificationsViewModel()
		{
			if (ViewModelBase.IsInDesignMode)
			{
				this.SpecialEvents = new BindableCollection<NotificationData>
				{
					new NotificationData { NotifyDate = DateTime.Now, SpecialType = SpecialNotify.UpdateAvailable },
				};
				this.Events = new BindableCollection<NotificationData>
				{
					new NotificationData
					{
						NotifyDate = DateTime.Now,
						Level = LogLevel.Warn,
						Message =
							"Warning: Lorem Ipsum is simply dummy text of the printing and typesetting industry. Lorem Ipsum has been the industry's standard dummy text ever since the 1500s, when an unknown printer took a galley of type and scrambled it to make a type specimen book. It has survived not only five centuries, but also the leap into electronic typesetting, remaining essentially unchanged. It was popularised in the 1960s with the release of Letraset sheets containing Lorem Ipsum passages, and more recently with desktop publishing software like Aldus PageMaker including versions of Lorem Ipsum."
					},
					new NotificationData
					{
						NotifyDate = DateTime.Now,
						Level = LogLevel.Error,
						Message = "Error: blablabla"
					},
					new NotificationData
					{
						NotifyDate = DateTime.Now,
						Level = LogLevel.Info,
						Message = "Info: blablabla"
					}
				};
				// The first sample, the warning, becomes LastEvent.
				this.LastEvent = Events.FirstOrDefault();
			}
			else
			{
				throw new InvalidOperationException("Not design time NotificationsViewModel constructor call.");
			}
		}

		private string _description;

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				// Ordinal comparison, so text differing only in letter case still raises a change.
				if (string.Equals(_description, value, StringComparison.Ordinal))
				{
					return;
				}
				_description = value;
				OnPropertyChanged(() => Description);
			}
		}

		private string _glyph;

		public string Glyph
		{
			get
			{
				return _glyph;
			}
			set
			{
				if (string.Equals(_glyph, value, StringComparison.Ordinal))
				{
					return;
				}
				_glyph = value;
				OnPropertyChanged(() => Glyph);
			}
		}

		/// <summary>
		/// Creates both collections right away, so the Count checks in Clear and ClearAll never see
		/// null. Notificator receives this instance.
		/// </summary>
		public NotificationsViewModel(IWebBrowserService webBrowserService, IProductInfo info, ILicenseService licenseService, ISettingsProvider settingsProvider, ISoftwareService softwareService)
		{
            _info = info;
            _licenseService = licenseService;
			_settingsProvider = settingsProvider;
			_softwareService = softwareService;
			Events = new BindableCollection<NotificationData>();
			SpecialEvents = new BindableCollection<NotificationData>();
			_webBrowserService = webBrowserService;
			BusyWatcher = new BusyWatcher();
			Notificator = new Notificator(this);
		}

        protected override void OnInitialize()
        {
            base.OnInitialize();

            OpenSettings = new DelegateCommand();
            // The event aggregator is resolved from the container each time the command runs, not
            // when it is created.
            OpenSettings.Subscribe(o => IoC.Get<IEventAggregator>().BeginPublishOnUIThread(new OpenSettingsRequest()));

            OpenActivateWindow = new DelegateCommand();
            OpenActivateWindow.Subscribe(o => IoC.Get<IEventAggregator>().BeginPublishOnUIThread(new ShowActivationEvent()));

            OpenGetFreeTrialWindow = new DelegateCommand();
            OpenGetFreeTrialWindow.Subscribe(o => IoC.Get<IEventAggregator>().BeginPublishOnUIThread(new OpenGetTrialActiovationRequest()));

	        ReportABugCommand = new DelegateCommand();
	        // The command parameter is cast to NotificationData, so the view must pass the
	        // notification itself.
	        ReportABugCommand.Subscribe(o => OpenReportABug((NotificationData) o));

			DismissUpdateCommand = new DelegateCommand();
			DismissUpdateCommand.Subscribe(DismissUpdateClick);

			// The async command wraps the Task-returning DownloadUpdateClick.
			DownloadUpdateCommand = new DelegateAsyncCommand(DownloadUpdateClick);

			OpenDetailsForOrderCommand = new DelegateCommand();
			OpenDetailsForOrderCommand.Subscribe(OpenDetailsForOrder);

			OpenClientPortalCommand = new DelegateCommand();
			OpenClientPortalCommand.Subscribe(OpenClientPortal);

            OpenLinkCommand = new DelegateCommand();
            OpenLinkCommand.Subscribe(o => OpenLink((NotificationData)o));

            // Starts from the static SoftwareService flag, so an update already downloaded through
            // an earlier instance keeps the button hidden.
            IsUpdateDownloaded = SoftwareService.UpdateDownloaded;
        }
		
		protected override void OnActivate()
		{
			base.OnActivate();
		}

		protected override void OnDeactivate(bool close)
		{
			// Only a closing deactivation empties both lists; a plain deactivation keeps them for
			// when the screen comes back.
			if (close)
			{
				ClearAll();
			}

			base.OnDeactivate(close);
		}

		/// <summary>
		/// Empties ordinary notifications only, so special entries such as an update notice stay.
		/// The Events change is raised only when something was removed, but LastEvent is reset
		/// either way.
		/// </summary>
		public void Clear()
		{
			if (Events.Count > 0)
			{
				lock (_eventsLock)
				{
					Events.Clear();
				}

				NotifyOfPropertyChange(() => Events);
			}
			LastEvent = null;
		}

		/// <summary>
		/// Also empties SpecialEvents, raising a change for each list only when that list had
		/// entries.
		/// </summary>
		public void ClearAll()
		{
            if (Events.Count > 0)
            {

                Events.Clear();
                NotifyOfPropertyChange(() => Events);
            }

		    if (SpecialEvents.Count > 0)
		    {
		        SpecialEvents.Clear();
		        NotifyOfPropertyChange(() => SpecialEvents);
		    }

		    LastEvent = null;

		}

		public void ClearSpecial(SpecialNotify special)
		{
			// Matches are copied with ToList first, because removing items while enumerating the
			// same collection would throw.
			SpecialEvents.Where(x => x.SpecialType == special).ToList().ForEach(x => SpecialEvents.Remove(x));

			// Raised even when no entry matched.
			NotifyOfPropertyChange(() => SpecialEvents);
		}

		/// <summary>
		/// Returns true on every path. The notification must not be null, because its Exception is
		/// read first.
		/// </summary>
		public bool ProcessNotification(NotificationData notification)
		{
			// Exceptions not marked as user errors are tracked as critical, user-error exceptions
			// as non-critical, and notifications with no exception by their message text.
			if (notification.Exception != null && !notification.IsUserError)
			{
                EvtalixApplication.Telemetry.TrackAsCriticalException(notification.Exception);
			}
			else if (notification.Exception != null)
			{
                EvtalixApplication.Telemetry.TrackAsNonCriticalException(notification.Exception);
			}
			else
			{
				EvtalixApplication.Telemetry.TrackNotification(notification?.Message);
			}

			if (notification.IsSpecial==false)
			{
				lock (_eventsLock)
				{
					// Skips an entry when one with the same level and message exists. For example,
					// a second Error with the text "Disk full" is not added, yet it still becomes
					// LastEvent below.
					if (!Events.Any(e => e.Level == notification.Level && e.Message == notification.Message))
					{
						Events.Add(notification);
					}
				}

				LastEvent = notification;

				// Raised whether or not the entry was added.
				NotifyOfPropertyChange(() => Events);
			}
			else
			{
				// Only the first notification of each special type is kept; later ones of that
				// type are dropped without any text change.
				if (SpecialEvents.All(e => e.SpecialType != notification.SpecialType))
				{
					if (notification.SpecialType == SpecialNotify.UpdateAvailable)
					{
						// The update text is a resource format filled with the product name and
						// version. The early return skips the license text branches below.
						notification.Message = string.Format(UiResx.NotificationsView_Update_Text, _info.ProductName, _info.Version);
						SpecialEvents.Add(notification);
						NotifyOfPropertyChange(() => SpecialEvents);
						return true;
					}
					// License types get fixed resource text; any other special type keeps the
					// message it arrived with.
					if (notification.SpecialType == SpecialNotify.LicenseExpired)
					{
						notification.Message = UiResx.NotificationsView_LicenseInExpired_Text;
					}
					else if (notification.SpecialType == SpecialNotify.IsNotLicensedVersion)
					{
						notification.Message = UiResx.NotificationsView_LicenseDoesNotAllowVersion_Text;
					}
					SpecialEvents.Add(notification);
					NotifyOfPropertyChange(() => SpecialEvents);
				}
			}

			return true;
		}

	    public void OpenReportABug(NotificationData notificationData)
	    {
            // The exception may be null for a notification that carried none.
            ReportABugListener.ShowReportBugWindow(notificationData.Exception);
        }

		public void OpenLink(NotificationData notificationData)
		{
		    // The notification argument is not used; every link opens the help center.
		    _webBrowserService.Open(ProductLinks.HelpCenter);
		}

		public void OpenClientPortal()
		{
			_webBrowserService.OpenUrlInDefaultBrowser(_licenseService.GetClientPortalWebUrl());
		}

        public void OpenReportABug()
        {
            // Opens the report window with no exception attached.
            ReportABugListener.ShowReportBugWindow(null);
        }

        private bool _isDownloadingUpdate;

		public bool IsDownloadingUpdate
		{
			get
			{
				return _isDownloadingUpdate;
			}

			set
			{
				if (_isDownloadingUpdate == value)
				{
					return;
				}

				_isDownloadingUpdate = value;
				// IsUpdateButtonAvailable depends on this flag, so its change is raised too;
				// IsUpdateDownloaded's setter does the same.
				OnPropertyChanged(() => IsUpdateButtonAvailable);
				OnPropertyChanged(() => IsDownloadingUpdate);
			}
		}

		private bool _isUpdateDownloaded;

		public bool IsUpdateDownloaded
		{
			get
			{
				return _isUpdateDownloaded;
			}

			set
			{
				if (_isUpdateDownloaded == value)
				{
					return;
				}

				_isUpdateDownloaded = value;
				OnPropertyChanged(() => IsUpdateButtonAvailable);
				OnPropertyChanged(() => IsUpdateDownloaded);
			}
		}

		public bool IsUpdateButtonAvailable
		{
			get
			{
				// Before a click both flags are false, so the button is available. During a
				// download it is false. After success IsUpdateDownloaded stays true, so the button
				// stays hidden. After a failure both flags are false again, so it reappears.
				return !IsDownloadingUpdate && !IsUpdateDownloaded;
			}
		}

		public async Task DownloadUpdateClick()
		{
			try
			{
				// Clears the downloaded flag both locally and in the static SoftwareService flag
				// before starting, so a failed attempt leaves both false.
				IsUpdateDownloaded = false;
				SoftwareService.UpdateDownloaded = IsUpdateDownloaded;
				IsDownloadingUpdate = true;
				await _softwareService.DownloadAndInstallUpdate();
				IsUpdateDownloaded = true;
				SoftwareService.UpdateDownloaded = IsUpdateDownloaded;
			}
			catch (Exception)
			{
				// On any failure, the message box directs the user to the site and the FAQ page
				// opens; the exception itself is not reported.
				MessageBox.Show("An error downloading update. Please download and install it from site.", EvtalixApplication.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
				_webBrowserService.Open(ProductLinks.Faq);
			}
			finally
			{
				// Runs after success and failure alike, so the downloading state never sticks.
				IsDownloadingUpdate = false;
			}
			
		}

		public void DismissUpdateClick()
		{
			// Stores today's date as the dismissal date in CommonSettings, then sets the static
			// dismiss flag for the rest of the session.
			_settingsProvider.UpdateSettings<CommonSettings>(commonSettings =>
			{
				commonSettings.DateOfDismissUpdateMessage = DateTime.Today;
			});

			SoftwareService.DismissUpdateMessage = true;

			// Removes every UpdateAvailable entry, copying the matches first so removal does not
			// disturb the enumeration.
			SpecialEvents.Where(x => x.SpecialType == SpecialNotify.UpdateAvailable).ToList().ForEach(x => SpecialEvents.Remove(x));
			NotifyOfPropertyChange(() => SpecialEvents);
		}

		public void OpenDetailsForOrder()
		{
			_webBrowserService.Open(ProductLinks.BuyNow);
		}

		/// <summary>
		/// Hides Screen.Parent with a typed property. The getter casts, so a parent that is not an
		/// IViewModelBase throws InvalidCastException, while a null parent returns null.
		/// </summary>
		public new IViewModelBase Parent
		{
			get
			{
				return (IViewModelBase)base.Parent;
			}
			set
			{
				if (Equals(Parent, value))
				{
					return;
				}
				base.Parent = value;
				OnPropertyChanged(() => Parent);
			}
		}

		private IBusyWatcher _busyWatcher;

		/// <summary>
		/// Created once in the service constructor; the private setter keeps it from being replaced
		/// from outside.
		/// </summary>
		public IBusyWatcher BusyWatcher
		{
			get
			{
				return _busyWatcher;
			}
			private set
			{
				if (Equals(_busyWatcher, value))
				{
					return;
				}
				_busyWatcher = value;
				OnPropertyChanged(() => BusyWatcher);
			}
		}

        private Notificator _notificator;

		/// <summary>
		/// Built in the service constructor around this instance and fixed afterwards by the
		/// private setter.
		/// </summary>
		public Notificator Notificator
		{
			get
			{
				return _notificator;
			}
			private set
			{
				if (Equals(_notificator, value))
				{
					return;
				}
				_notificator = value;
				OnPropertyChanged(() => Notificator);
			}
		}

		private readonly static Logger _logger = LogManager.GetCurrentClassLogger();
	}
}
