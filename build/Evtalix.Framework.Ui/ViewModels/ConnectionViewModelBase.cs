/*
 * Connection settings tab shared by concrete connection screens. It holds the server address and
 * credentials (user name and password, API key, Windows credential, SSO tokens) as bindable
 * properties, and each setter raises change notices for the Can and Show flags that read it.
 * OnModelBind copies the stored ClientSettings into these properties and subscribes to their
 * changes only afterwards, so loading does not count as an edit. OnSubmitModel writes the values
 * back only when an edit was seen, then clears that state.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Framework.Ui.ViewModels
{
	public class ConnectionViewModelBase : ViewModelBase, ISettingsTabViewModel
	{
		protected static readonly Logger _logger = LogManager.GetCurrentClassLogger();
		private readonly IWebBrowserService _webBrowserService;
		private readonly ISettingsProvider _settingsProvider;
		#region Properties

		private NotificationsViewModel _NotificationsViewModel;
		
		public NotificationsViewModel NotificationsViewModel { get => _NotificationsViewModel; set { if (Equals(_NotificationsViewModel, value)) return; _NotificationsViewModel = value; OnPropertyChanged(nameof(NotificationsViewModel)); } }

		private bool _IsChangedSettings;

		/// <summary>
		/// Also notifies CanLogin and CanOAuthLogin, because both use this flag in their
		/// first-startup gate.
		/// </summary>
		public bool IsChangedSettings { get => _IsChangedSettings; protected set { if (_IsChangedSettings == value) { return; } _IsChangedSettings = value; OnPropertyChanged(nameof(CanLogin)); OnPropertyChanged(nameof(CanOAuthLogin)); OnPropertyChanged(nameof(IsChangedSettings)); } }

		
		public int TabOrder => 1;


		private string _UserName;

		[Required(ErrorMessageResourceType = typeof(Evtalix.Resrces.UiResx), ErrorMessageResourceName = nameof(Evtalix.Resrces.UiResx.ConnectionViewModelBase_UserName_User_Name_is_required))]
		public string UserName { get => _UserName; set { if (string.Equals(_UserName, value)) { return; } _UserName = value; OnPropertyChanged(nameof(CanTest)); OnPropertyChanged(nameof(CanLogin)); OnPropertyChanged(nameof(UserName)); } }

		private string _SSOAuthMessage;

		public string SSOAuthMessage { get => _SSOAuthMessage; set { if (string.Equals(_SSOAuthMessage, value)) { return; }  _SSOAuthMessage = value; OnPropertyChanged(nameof(SSOAuthMessage)); } }

		/// <summary>
		/// True only when SSO is selected and the connection succeeded; the UsedSSO and
		/// IsSuccessfull setters both notify it.
		/// </summary>
		public bool IsSSOSuccessfullAuthorization => UsedSSO && IsSuccessfull;

		private string _RefreshToken;
		[Required]
		public string RefreshToken { get => _RefreshToken; set { if (string.Equals(_RefreshToken, value)) { return; } _RefreshToken = value; OnPropertyChanged(nameof(CanTest)); OnPropertyChanged(nameof(CanOAuthLogin)); OnPropertyChanged(nameof(RefreshToken)); } }

		private string _AccessToken;
		[Required]
		public string AccessToken { get => _AccessToken; set { if (string.Equals(_AccessToken, value)) { return; }  _AccessToken = value; OnPropertyChanged(nameof(CanTest)); OnPropertyChanged(nameof(CanOAuthLogin)); OnPropertyChanged(nameof(AccessToken)); } }

		private DateTime? _ExpireDate;
		public DateTime? ExpireDate { get => _ExpireDate; set { if (Equals(ExpireDate, value)) { return; } _ExpireDate = value; OnPropertyChanged(nameof(ExpireDate)); } }

		private bool _UsedSSO;
		public bool UsedSSO { get => _UsedSSO; set { if (_UsedSSO == value) { return; } _UsedSSO = value; OnPropertyChanged(nameof(CanTest)); OnPropertyChanged(nameof(IsSSOSuccessfullAuthorization)); OnPropertyChanged(nameof(ShowUserNamePassword)); OnPropertyChanged(nameof(CanOAuthLogin)); OnPropertyChanged(nameof(UsedSSO)); } }

		private string _Password;
		[Required]
		public string Password { get => _Password; set { if (string.Equals(_Password, value)) { return; } _Password = value; OnPropertyChanged(nameof(CanTest)); OnPropertyChanged(nameof(CanLogin)); OnPropertyChanged(nameof(Password)); } }

		private bool _IsUseWindowsCredential;
		public bool IsUseWindowsCredential { get => _IsUseWindowsCredential; set { if (_IsUseWindowsCredential == value) { return; } _IsUseWindowsCredential = value; OnPropertyChanged(nameof(CanTest)); OnPropertyChanged(nameof(ShowUserNamePassword)); OnPropertyChanged(nameof(CanLogin)); OnPropertyChanged(nameof(IsUseWindowsCredential)); } }

		/// <summary>
		/// Example: with Windows credential off and IsSuccessfull false this is true; once
		/// IsSuccessfull becomes true the fields hide whatever the SSO state is.
		/// </summary>
		public bool ShowUserNamePassword => !IsUseWindowsCredential && !IsSSOSuccessfullAuthorization && !IsSuccessfull;

		private string _APIKey;
		[Required]
		public string APIKey { get => _APIKey; set { if (string.Equals(_APIKey, value)) { return; }  _APIKey = value; OnPropertyChanged(nameof(CanTest)); OnPropertyChanged(nameof(CanLogin)); OnPropertyChanged(nameof(CanOAuthLogin)); OnPropertyChanged(nameof(APIKey)); } }

		private bool _UsedAPIKey;
		public bool UsedAPIKey { get => _UsedAPIKey; set { if (_UsedAPIKey == value) { return; }  _UsedAPIKey = value; OnPropertyChanged(nameof(CanTest)); OnPropertyChanged(nameof(CanOAuthLogin)); OnPropertyChanged(nameof(UsedAPIKey)); } }

		private bool _IsFirstStartup;
		public bool IsFirstStartup { get => _IsFirstStartup; set { if (_IsFirstStartup == value) { return; } _IsFirstStartup = value; OnPropertyChanged(nameof(CanLogin)); OnPropertyChanged(nameof(CanOAuthLogin)); OnPropertyChanged(nameof(IsFirstStartup)); } }


		private string _ServiceRoot;
		/// <summary>
		/// Checked by ValidateUrlIsAbsolute below; the setter notifies all three Can flags, since
		/// each of them rejects a blank ServiceRoot.
		/// </summary>
		[CustomValidation(typeof(ConnectionViewModelBase), nameof(ValidateUrlIsAbsolute))]
		public virtual string ServiceRoot { get => _ServiceRoot; set { if (string.Equals(_ServiceRoot, value)) { return; } _ServiceRoot = value; OnPropertyChanged(nameof(CanOAuthLogin)); OnPropertyChanged(nameof(CanTest)); OnPropertyChanged(nameof(CanLogin)); OnPropertyChanged(nameof(ServiceRoot)); } }



		private bool _IsSuccessfull;
		/// <summary>
		/// The setter is protected, so only this class and derived types can mark the connection as
		/// successful.
		/// </summary>
		public virtual bool IsSuccessfull { get => _IsSuccessfull; protected set { if (_IsSuccessfull == value) { return; } _IsSuccessfull = value; OnPropertyChanged(nameof(IsSSOSuccessfullAuthorization)); OnPropertyChanged(nameof(ShowUserNamePassword)); OnPropertyChanged(nameof(IsSuccessfull)); } }

		public virtual bool CanTest
		{
			get
			{
				// Only the address is checked here; the credentials are not read.
				if (string.IsNullOrWhiteSpace(ServiceRoot))
				{
					return false;
				}
				return true; ;
			}
		}

		public virtual bool CanLogin
		{
			get
			{
				if (string.IsNullOrWhiteSpace(ServiceRoot))
				{
					return false;
				}
				// On first startup (default settings, as set at the end of OnModelBind), login
				// stays disabled until an edit sets IsChangedSettings.
				if (IsFirstStartup && !IsChangedSettings)
				{
					return false;
				}
				// Net effect: without Windows credential this returns false only when both
				// UserName and APIKey are blank; for example, UserName "" with APIKey "k" still
				// returns true, and a blank password alone never blocks.
				if ((string.IsNullOrWhiteSpace(Password) || string.IsNullOrWhiteSpace(UserName)) && !IsUseWindowsCredential)
				{
					if (string.IsNullOrWhiteSpace(APIKey) && string.IsNullOrWhiteSpace(UserName))
					{
						return false;
					}
				}
				return true;
			}
		}

		public bool CanOAuthLogin
		{
			get
			{
				if (string.IsNullOrWhiteSpace(ServiceRoot))
				{
					return false;
				}
				if (IsFirstStartup && !IsChangedSettings)
				{
					return false;
				}
				return true;
			}
		}

		private ConnectTo _ConnectTo;
		/// <summary>
		/// ConnectTo is not loaded in OnModelBind but is written to settings.Service on submit, so
		/// derived types are the ones that set it.
		/// </summary>
		protected ConnectTo ConnectTo { get => _ConnectTo; set { if (_ConnectTo == value) { return; } _ConnectTo = value; OnPropertyChanged(nameof(ConnectTo)); } }
		#endregion


		#region Methods

		/// <summary>
		/// Does nothing here; derived connection screens override it.
		/// </summary>
		public virtual async Task Test()
		{ }

		#endregion
		#region State

		protected override void OnModelBind()
		{
			base.OnModelBind();
			var settings = _settingsProvider.LoadSettings<ClientSettings>();

			ServiceRoot = settings.EasyProjectsRoot.ToString();
			UserName = settings.UserName;
			Password = settings.Password;
			UsedAPIKey = settings.UseApiKey;
			APIKey = settings.ApiKey;
			RefreshToken = settings.RefreshToken;
			AccessToken = settings.AccessToken;
			ExpireDate = settings.ExpireDate;
			UsedSSO = settings.UseSSO;
			IsUseWindowsCredential = settings.UseWindowsCredential;

			// The subscription is made after the assignments above, so the initial load does not
			// set IsChangedSettings. Edits made while IsDataBinding is true are ignored, and the
			// subscription is registered with Handlers for disposal.
			PropertyChangedExtensions.IfChanged(this, x => x.ServiceRoot).Or(x => x.UserName).Or(x => x.Password).Or(x => x.UsedAPIKey).Or(x => x.UsedSSO).Or(x => x.RefreshToken).Or(x => x.AccessToken).Or(x => x.ExpireDate).Or(x => x.APIKey).Or(x => x.IsUseWindowsCredential).If(x => !x.IsDataBinding).Do(() =>
			  {
				  IsChangedSettings = true;
				  Notificator.Clear();
				  Notificator.ClearSpecial(SpecialNotify.HelpToConnect);
				  NotifyOfPropertyChange("CanTest");
			  }).DisposeWith(Handlers);

			// Set last and not in the watched list, so it never marks the settings as changed.
			IsFirstStartup = settings.IsDefaultConnectionSettings();
		}


		protected override void OnSubmitModel()
		{
			// Nothing is written when no edit was seen. The settings are reloaded so that stored
			// fields this tab does not edit keep their values.
			if (IsChangedSettings)
			{
				var settings = _settingsProvider.LoadSettings<ClientSettings>();
				settings.Service = ConnectTo;
				// new Uri throws for a null or non-absolute string; ValidateUrlIsAbsolute runs the
				// same parse to report that case as a validation error.
				settings.EasyProjectsRoot = new Uri(ServiceRoot);
				settings.UserName = UserName;
				settings.Password = Password;
				settings.UseApiKey = UsedAPIKey;
				settings.ApiKey = APIKey;
				settings.RefreshToken = RefreshToken;
				settings.AccessToken = AccessToken;
				settings.ExpireDate = ExpireDate;
				settings.UseSSO = UsedSSO;
				settings.UseWindowsCredential = IsUseWindowsCredential;

				_settingsProvider.SaveSettings(settings);
				// Clearing the flag notifies CanLogin and CanOAuthLogin again, which on first
				// startup turns both back off.
				IsChangedSettings = false;
			}
			base.OnSubmitModel();
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// Adds whatever NotificationsViewModel holds at this point, so it has to be assigned
			// before initialization.
			Items.Add(NotificationsViewModel);
		}

		/// <summary>
		/// Design-mode constructor: the browser and settings services stay null.
		/// </summary>
		public ConnectionViewModelBase(bool assertDesignMode) : base(assertDesignMode)
		{
		}

		public ConnectionViewModelBase(IWebBrowserService webBrowserService, ISettingsProvider settingsProvider) : base(false)
		{
			_webBrowserService = webBrowserService;
			_settingsProvider = settingsProvider;
		}

		public void Reset()
		{
			// Resets the stored ClientSettings, then asks the base to refresh its data.
			_settingsProvider.Reset<ClientSettings>();
			BeginRefreshData();
		}
		#endregion
		#region Validation
		public static ValidationResult ValidateUrlIsAbsolute(string url)
		{
			try
			{
				var uri = new Uri(url);
				if (!uri.IsAbsoluteUri)
				{
					throw new Exception();
				}
			}
			catch (Exception)
			{
				return new ValidationResult("Url is incorrect");
			}
			return ValidationResult.Success;
		} 
		#endregion

		public virtual void Open(string url)
		{
			// new Uri throws for a malformed string before the browser service is called.
			_webBrowserService.OpenUrlInDefaultBrowser(new Uri(url));
		}
	}
}
