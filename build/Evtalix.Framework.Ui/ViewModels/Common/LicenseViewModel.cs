using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Evtalix.Framework.Common;
using Evtalix.Framework.Core;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Resrces;
using NLog;

namespace Evtalix.Framework.Ui.ViewModels.Common
{
	/// <summary>
	/// Represents a view model for the license information.
	/// </summary>
	public class LicenseViewModel : ViewModelBase, ITabItem, INotifyPanel
	{
		#region Static Fields

		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		#endregion

		#region Fields

		private bool _isCheckedChangeSerialNumber;

		private bool _isChangedSettings;

		private readonly IProductInfo _info;

		private readonly IWebBrowserService _webBrowserService;

		private readonly ISettingsProvider _settingsProvider;

		private readonly ILicenseService _licenseService;

		#endregion

		#region Constructors

		/// <summary>
		///     Initializes new instance of <see cref="LicenseViewModel" />.
		/// </summary>
		public LicenseViewModel()
		{
		}

		/// <summary>
		/// Initializes new instance of <see cref="LicenseViewModel" />.
		/// </summary>
		/// <param name="info">The information about the application.</param>
		/// <param name="webBrowserService">The service for working with web browser.</param>
		/// <param name="settingsProvider">The provider for working with settings.</param>
		/// <param name="licenseService">The service for work with licensing.</param>
		public LicenseViewModel(IProductInfo info, IWebBrowserService webBrowserService, ISettingsProvider settingsProvider, ILicenseService licenseService)
		{
			_info = info;
			_webBrowserService = webBrowserService;
			_settingsProvider = settingsProvider;
			_licenseService = licenseService;
			DisplayName = UiResx.LicenseView_Title;
			// Refreshes leave notifications in place. The result messages from ActivateLicense and
			// UpdateLicense are posted around RefreshData, and the License-change handler can
			// refresh again after them.
			ClearNotificationInRefresh = false;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the notifications view model.
		/// </summary>
		/// <value>The notifications view model.</value>
		public NotificationsViewModel NotificationsViewModel { get; set; }

		/// <summary>
		/// Gets or sets the version of the application.
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// Gets or sets the product name.
		/// </summary>
		public string ProductName { get; set; }

		/// <summary>
		/// Gets or sets the product key.
		/// </summary>
		public string ProductKey { get; protected set; }

		/// <summary>
		/// Gets or sets the type of license.
		/// </summary>
		public LicenseType LicenseType { get; protected set; }

		/// <summary>
		/// Gets or sets the date when the license expires.
		/// </summary>
		public DateTime ExpiresOn { get; protected set; }

		/// <summary>
		/// Gets or sets the license type text description.
		/// </summary>
		public string LicenseTypeText { get; protected set; }

		/// <summary>
		/// Gets or sets the license information.
		/// </summary>
		public string LicenseInfo { get; protected set; }

		/// <summary>
		/// Gets or sets the company name.
		/// </summary>
		public string CompanyName { get; protected set; }

		/// <summary>
		/// Gets or sets the serial number for license.
		/// </summary>
		[Required]
		public string SerialNumber { get; set; }

		/// <summary>
		///     Gets or sets a text property name 'CurrentSerialNumber'.
		/// </summary>
		public string CurrentSerialNumber { get; set; }

		/// <summary>
		/// Gets or sets the quantity (volume) of the license.
		/// </summary>
		public int Volume { get; set; }

		/// <summary>
		/// Gets or sets the number of days to the license expiration.
		/// </summary>
		public int DaysToExpiration { get; protected set; }

		/// <summary>
		/// Gets or sets a value indicating whether show license activation.
		/// </summary>
		/// <value><c>true</c> if show license activation; otherwise, <c>false</c>.</value>
		public bool ShowActivationLicense { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether show change license type.
		/// </summary>
		/// <value><c>true</c> if show change license type; otherwise, <c>false</c>.</value>
		public bool ShowChangeLicense { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether show license expiration.
		/// </summary>
		/// <value><c>true</c> if show license expiration; otherwise, <c>false</c>.</value>
		public bool ShowExpiresOn { get; set; }

		/// <summary>
		/// Gets or sets the command for ordering.
		/// </summary>
		public DelegateCommand OrderCommand { get; set; }

		/// <summary>
		/// Gets or sets the command for deactivation.
		/// </summary>
		public DelegateCommand DeactivateCommand { get; set; }

		/// <summary>
		/// Gets or sets the command for get trial license.
		/// </summary>
		public DelegateCommand GetTrialCommand { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether is cheked change serial number.
		/// </summary>
		/// <value><c>true</c> if is cheked change serial number; otherwise, <c>false</c>.</value>
		public bool IsCheckedChangeSerialNumber
		{
			get { return _isCheckedChangeSerialNumber; }
			set
			{
				if (_isCheckedChangeSerialNumber == value)
				{
					return;
				}

				_isCheckedChangeSerialNumber = value;

				NotifyOfPropertyChange(() => IsCheckedChangeSerialNumber);
			}
		}

		/// <summary>
		///     Gets a value indicating whether can activate license.
		/// </summary>
		public bool CanActivateLicense { get { return !String.IsNullOrWhiteSpace(SerialNumber); } }

		/// <summary>
		/// Gets a value indicating whether this instance is autoupdate license.
		/// </summary>
		public bool IsAutoUpdateLicense
		{
			// Settings are loaded on every read, so a Reset followed by a change notification is
			// picked up without any cached copy.
			get { return _settingsProvider.LoadSettings<CommonSettings>().IsAutoUpdateLicense; }

			set
			{
				// Comparing against the stored value skips both the save and the notification when
				// nothing changed.
				if (IsAutoUpdateLicense == value)
				{
					return;
				}

				// The change is persisted immediately through a load, modify and save sequence.
				var settings = _settingsProvider.LoadSettings<CommonSettings>();
				settings.IsAutoUpdateLicense = value;
				_settingsProvider.SaveSettings(settings);

				NotifyOfPropertyChange(() => IsAutoUpdateLicense);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether user change any of settings on the page
		/// </summary>
		public bool IsChangedSettings
		{
			get { return _isChangedSettings; }
			set
			{
				if (_isChangedSettings == value)
				{
					return;
				}

				_isChangedSettings = value;
				NotifyOfPropertyChange(() => IsChangedSettings);
			}
		}

		#endregion

		#region Overrides of ViewModelBase

		/// <inheritdoc />
		protected override void OnInitialize()
		{
			base.OnInitialize();

			// Whenever the service's License changes, the page reloads its data. The subscription
			// lives in Handlers and is disposed with them.
			_licenseService
				.IfChanged(vm => vm.License)
				.DoTask(RefreshData)
				.DisposeWith(Handlers);

			OrderCommand = new DelegateCommand();
			OrderCommand.Subscribe(o => _webBrowserService.Open(ProductLinks.Order));

			GetTrialCommand = new DelegateCommand();
			GetTrialCommand.RegisterAsyncTask(o => _licenseService.GetTrialLicense());

			DeactivateCommand = new DelegateCommand();
			// Deactivate is a synchronous call, so it is wrapped in Task.Run to keep it off the UI
			// thread.
			DeactivateCommand.RegisterAsyncTask(o => Task.Run(() =>
			{
				_licenseService.Deactivate();
			}));			
		}

		/// <inheritdoc />
		protected override void OnActivate()
		{
			base.OnActivate();

			EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.LicenseView);
		}

		/// <inheritdoc />
		protected override void OnModelBind()
		{
			var license = _licenseService.License;

			Version = _info.Version;
			ProductName = _info.ProductName;
			// Counts the expiry day itself. For example, a license expiring today gives 0 + 1 = 1,
			// one that expired yesterday gives -1 + 1 = 0, and one that expired three days ago
			// gives -2, which is clamped below.
			DaysToExpiration = (license.ExpiredDate - DateTime.Today).Days + 1;
			ExpiresOn = license.ExpiredDate;
			ProductKey = license.ProductCode;
			LicenseType = license.LicenseType;
			LicenseTypeText = GetLicenseType(license.LicenseType);
			LicenseInfo = GetLicenseInfo(license.LicenseType);
			// SerialNumber is only taken from the license for paid types. For free and trial
			// licenses it keeps whatever the user typed, so CanActivateLicense stays false until a
			// key is entered.
			if (license.LicenseType == LicenseType.Professional ||
				license.LicenseType == LicenseType.Enterprise ||
				license.LicenseType == LicenseType.Limited)
			{
				SerialNumber = license.LicenseKey;
			}
			CurrentSerialNumber = license.LicenseKey;
			CompanyName = license.Company;
			// A quantity of 0 is shown as a volume of 1.
			Volume = license.Quantity == 0 ? 1 : license.Quantity;
			ShowExpiresOn = true;
			// The activation panel is shown for free and trial licenses. Changing the license is
			// hidden only for free ones.
			ShowActivationLicense = license.IsFree || license.IsTrial;
			ShowChangeLicense = !license.IsFree;
			// This is seeded before the subscription below, so the checkbox starts in step with
			// the activation panel. From then on, toggling the checkbox shows or hides the panel.
			IsCheckedChangeSerialNumber = ShowActivationLicense;

			this.IfChanged(p => p.IsCheckedChangeSerialNumber)
			    .Do(vm => ShowActivationLicense = vm.IsCheckedChangeSerialNumber)
			    .DisposeWith(Handlers);

			// The clamp runs after the value is assigned, so an expired license ends up showing 0
			// days rather than a negative count.
			if (DaysToExpiration < 0)
			{
				DaysToExpiration = 0;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Handles the <see cref="LicenseType" /> to a string.
		/// </summary>
		/// <param name="licenseType">Type of the license.</param>
		/// <returns>System.String.</returns>
		public string GetLicenseType(LicenseType licenseType)
		{
			if (licenseType == LicenseType.Free)
			{
				return UiResx.LicenseType_Free;
			}
			if (licenseType == LicenseType.Trial)
			{
				return UiResx.LicenseType_Trial;
			}
			if (licenseType == LicenseType.Professional)
			{
				return UiResx.LicenseType_Professional;
			}
			if (licenseType == LicenseType.Limited)
			{
				return UiResx.LicenseType_Limited;
			}
			// Any type other than the four checked above falls back to the Enterprise text.
			return UiResx.LicenseType_Enterprise;
		}

		/// <summary>
		/// Handles the <see cref="LicenseType" /> to a license information.
		/// </summary>
		/// <param name="licenseType">Type of the license.</param>
		/// <returns>System.String.</returns>
		public string GetLicenseInfo(LicenseType licenseType)
		{
			if (licenseType == LicenseType.Free)
			{
				return UiResx.LoginView_LicenseInfo_IsFree;
			}
			if (licenseType == LicenseType.Trial)
			{
				return UiResx.LoginView_LicenseInfo_IsTrial;
			}

			if (licenseType == LicenseType.Limited)
			{
				return UiResx.LicenseView_IsNotLicensedVersion;
			}

			// Professional, Enterprise and any other type not checked above get the activated
			// text.
			return UiResx.LoginView_LicenseInfo_IsActivated;
		}

		/// <summary>
		/// Activates the license.
		/// </summary>
		public async Task ActivateLicense()
		{
			// The busy ticket is released even on failure. Errors are shown as notifications
			// instead of leaving the method.
			using (BusyWatcher.GetTicket())
			{
				try
				{
					// Clearing first means only this attempt's outcome is shown.
					Notificator.Clear();

					await _licenseService.Activate(this.SerialNumber);
					await this.RefreshData();

					// The message is chosen from the license as it stands after activation. The
					// not-licensed state is checked before the free state, and anything else
					// counts as activated.
					if (_licenseService.License.IsNotLicensedVersion)
					{
						this.Notificator.AddSpecialMessage(SpecialNotify.IsNotLicensedVersion);
					}
					else if (_licenseService.License.IsFree)
					{
						this.Notificator.AddMessage(UiResx.LicenseView_Messages_LicenseExpired);
					}
					else
					{
						this.Notificator.AddMessage(UiResx.LicenseView_Messages_Activated);
					}
				}
				catch (Exception e)
				{
					Notificator.AddException(e);
				}
			}
		}

		/// <summary>
		/// Updates the license.
		/// </summary>
		public async Task UpdateLicense()
		{
			using (BusyWatcher.GetTicket())
			{
				try
				{
					Notificator.Clear();

					await _licenseService.UpdateFromServer();
					await this.RefreshData();

					this.Notificator.AddMessage(UiResx.LicenseView_Messages_Updated);
				}
				catch (Exception e)
				{
					Notificator.AddException(e);
				}
			}
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public void Reset()
		{
			_settingsProvider.Reset<CommonSettings>();
			// Resetting raises no change by itself. The notification makes the bound control
			// re-read the default value.
			NotifyOfPropertyChange(() => IsAutoUpdateLicense);
		}

		/// <summary>
		/// Opens the client portal.
		/// </summary>
		public void OpenClientPortal()
		{
			_webBrowserService.OpenUrlInDefaultBrowser(_licenseService.GetClientPortalWebUrl());
		}

		#endregion
	}
}
