/*
 * Backs a login screen for the server at EasyProjectsRoot. It edits the URL, user name, password
 * and Windows-credential choice, and tests them through TestCommand. OnInitialize fills the fields
 * from the settings manager. Test then either reconnects the injected connection, if nothing
 * differs, or tries the new settings and saves them. Test sets the IsTesting, IsValid,
 * IsIncorrectUrl and IsException flags, and the computed IsSuccessfull reads three of them.
 * CanConnect decides whether TestCommand can run.
 */
namespace Evtalix.Framework.Ui.ViewModels.Connection.Ep {

	using System;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.Linq;
	using System.Net;
	using System.Reactive;
	using System.Reactive.Linq;
	using Services;
	using Evtalix.Framework.Ui.Helpers;
	using Common;
	using Evtalix.Framework;
	using ReactiveUI;
	using ReactiveUI.Xaml;
	using Caliburn.Micro;

	public class LoginViewModel : ViewModelBase {

		#region properties

		private readonly EasyProjectsConnection _connection;
		private readonly ISettingsManager _settingsManager;
		private readonly IWindowManager _windowManager;
		private string _easyProjectsRoot;

		#region Private

		private bool _isChangedClientSettings;

		/// <summary>
		/// Set to true by the observers that OnInitialize registers, whenever one of the four
		/// connection fields changes; nothing in this class sets it back to false.
		/// </summary>
		public bool IsChangedClientSettings {
			get { return _isChangedClientSettings; }
			private set {
				if (_isChangedClientSettings == value)
					return;
				_isChangedClientSettings = value;
				NotifyOfPropertyChange("IsChangedClientSettings");
			}
		}

		private ReactiveCommand _reportABug;

		public ReactiveCommand ReportABug {
			get { return _reportABug; }
			private set {
				if (_reportABug == value)
					return;
				_reportABug = value;
				NotifyOfPropertyChange("ReportABug");
			}
		}


		private ReactiveAsyncCommand _testCommand;

		public ReactiveAsyncCommand TestCommand {
			get { return _testCommand; }
			private set {
				if (_testCommand == value)
					return;
				_testCommand = value;
				NotifyOfPropertyChange("TestCommand");
			}

		}


		private string _userName;

		[Required( ErrorMessage = "User Name is required" )]
		public string UserName {
			get { return _userName; }
			set {
				if ( string.Equals(_userName, value, StringComparison.Ordinal) ) {
					return;
				}
				_userName = value;
				// CanConnect has no setter, so every input it reads raises its change notification
				// here, and bindings then re-read it.
				NotifyOfPropertyChange( "CanConnect" );
				NotifyOfPropertyChange( "UserName" );
			}
		}

		private bool _isUseWindowsCredential;

		public bool IsUseWindowsCredential {
			get { return _isUseWindowsCredential; }
			set {
				if ( _isUseWindowsCredential == value ) {
					return;
				}
				_isUseWindowsCredential = value;
				NotifyOfPropertyChange( "CanConnect" );
				NotifyOfPropertyChange( "IsUseWindowsCredential" );
			}
		}

		private string _password;

		[Required]
		public string Password {
			get { return _password; }
			set {
				if ( string.Equals(_password, value, StringComparison.Ordinal) ) {
					return;
				}
				_password = value;
				NotifyOfPropertyChange( "CanConnect" );
				NotifyOfPropertyChange( "Password" );
			}
		}

		#endregion // Private
		/// <summary>
		/// The two CustomValidation attributes point at the static IsUrlIsAbsolute and
		/// IsUrlIsDefault methods at the end of this class.
		/// </summary>
		[Required( ErrorMessage = "Easy Projects URL is required" )]
		[CustomValidation( typeof ( LoginViewModel ), "IsUrlIsAbsolute" )]
		[CustomValidation( typeof ( LoginViewModel ), "IsUrlIsDefault" )]
		[DefaultValue( "http://www.oureasyprojects.net/xxxx" )]
		[DataType( DataType.Url )]
		public string EasyProjectsRoot {
			get { return _easyProjectsRoot; }
			set {
				// The equality check runs before normalization, so a value ending in a page is
				// compared in its raw form.
				if ( string.Equals(_easyProjectsRoot, value, StringComparison.Ordinal) ) {
					return;
				}
				// Null becomes an empty string, so a cleared URL is stored as empty and CanConnect
				// reports false.
				value = value ?? string.Empty;
				if ( value.IndexOf( ".aspx", StringComparison.InvariantCultureIgnoreCase ) != -1 ) {
					var lastIndex = value.LastIndexOf( "/", StringComparison.InvariantCultureIgnoreCase );
					if ( lastIndex != -1 ) {
						value = value.Remove( lastIndex );
					}
				}
				_easyProjectsRoot = value;
				NotifyOfPropertyChange( "CanConnect" );
				NotifyOfPropertyChange( "EasyProjectsRoot" );
			}
		}

		public bool CanConnect {
			get {
				// With Windows credentials chosen, a blank user name or password is allowed; the
				// URL is required in every case.
				if ( (string.IsNullOrWhiteSpace( UserName ) || string.IsNullOrWhiteSpace( Password )) && IsUseWindowsCredential == false ) {
					return false;
				}
				if ( string.IsNullOrWhiteSpace( EasyProjectsRoot ) ) {
					return false;
				}
				return true;
			}
		}

		#region IsTesting

		private bool _isTesting;

		public bool IsTesting {
			get { return _isTesting; }
			set {
				if ( _isTesting == value ) {
					return;
				}
				_isTesting = value;
				NotifyOfPropertyChange( "IsSuccessfull" );
				NotifyOfPropertyChange( "IsTesting" );
			}
		}

		#endregion

		#region IsValid

		private bool _isValid;

		public bool IsValid {
			get { return _isValid; }
			set {
				if ( _isValid == value ) {
					return;
				}
				_isValid = value;
				NotifyOfPropertyChange( "IsSuccessfull" );
				NotifyOfPropertyChange( "IsValid" );
			}
		}

		#endregion

		#region IsIncorrectUrl

		private bool _isIncorrectUrl;

		public bool IsIncorrectUrl {
			get { return _isIncorrectUrl; }
			set {
				if ( _isIncorrectUrl == value ) {
					return;
				}
				_isIncorrectUrl = value;
				NotifyOfPropertyChange( "IsSuccessfull" );
				NotifyOfPropertyChange( "IsIncorrectUrl" );
			}
		}

		#endregion

		public bool IsSuccessfull {
			// True only after a finished test that set IsValid and did not flag the URL as
			// unreachable. IsTesting, IsValid and IsIncorrectUrl each notify this property when
			// they change.
			get { return !IsIncorrectUrl && IsValid && IsTesting == false; }
		}

		#region IsException

		private bool _isException;

		public bool IsException {
			get { return _isException; }
			set {
				if ( _isException == value ) {
					return;
				}
				_isException = value;
				NotifyOfPropertyChange( "IsException" );
			}
		}

		#endregion


		private ConnectionInfoViewModel _connectionInfo;

		public ConnectionInfoViewModel ConnectionInfo {
			get { return _connectionInfo; }
			set {
				if ( _connectionInfo == value ) {
					return;
				}
				// The equality check runs first, so assigning null while the field is still null
				// returns without throwing.
				if ( value == null ) {
					throw new ArgumentNullException( "value" );
				}
				_connectionInfo = value;
				NotifyOfPropertyChange( "ConnectionInfo" );
			}
		}

		#endregion

		public LoginViewModel() {
			IsTesting = false;
		}

		static NLog.Logger AnotarLogger = NLog.LogManager.GetLogger( "Evtalix.Framework.Ui.ViewModels.Connection.Ep.LoginViewModel" );

		public LoginViewModel( EasyProjectsConnection connection, ISettingsManager settingsManager, ConnectionInfoViewModel connectionInfoViewModel, IWindowManager windowManager ) {
			if ( connection == null ) {
				throw new ArgumentNullException( "connection" );
			}
			if ( settingsManager == null ) {
				throw new ArgumentNullException( "settingsManager" );
			}
			if ( connectionInfoViewModel == null ) {
				throw new ArgumentNullException( "connectionInfoViewModel" );
			}
			if ( windowManager == null ) {
				throw new ArgumentNullException( "windowManager" );
			}
			_connection = connection;
			_settingsManager = settingsManager;
			_windowManager = windowManager;
			ConnectionInfo = connectionInfoViewModel;

			ReportABug = new ReactiveCommand();
			ReportABug.Subscribe( o => {
				_windowManager.ShowDialog( IoC.Get<ReportABugViewModel>() );
			} );

			// The selector ignores the four values and reads CanConnect, so the command's
			// can-execute state follows the same rule as CanConnect and updates on each field
			// change.
			TestCommand = new ReactiveAsyncCommand( this.WhenAny( v => v.UserName, v => v.Password, v=>v.IsUseWindowsCredential, v => v.EasyProjectsRoot, 
			                                          ( username, password, useWin, url ) => CanConnect ) );
			// Test rethrows its failures, so the async command sees them after Test has set Error
			// and the status flags.
			TestCommand.RegisterAsyncAction( o => Test() );
		}

		protected override void OnInitialize() {
			base.OnInitialize();
			var clientSettings = _settingsManager.LoadSettings();
			// These assignments happen before the observers below exist, so loading saved values
			// neither marks the settings as changed nor clears the password.
			EasyProjectsRoot = clientSettings.EasyProjectsRoot.ToString();
			UserName = clientSettings.UserName;
			Password = clientSettings.Password;
			IsUseWindowsCredential = clientSettings.UseWindowsCredential;
			Observable.Merge( this.ObservableForProperty( x => x.EasyProjectsRoot ).Select( _ => Unit.Default ), this.ObservableForProperty( x => x.UserName ).Select( _ => Unit.Default ), this.ObservableForProperty( x => x.Password ).Select( _ => Unit.Default ), this.ObservableForProperty( x => x.IsUseWindowsCredential ).Select( _ => Unit.Default ) )
			    .Subscribe( o => IsChangedClientSettings = true );

			// Editing the URL clears the password. That Password change also fires the merged
			// observer above.
			this.ObservableForProperty( x => x.EasyProjectsRoot )
				.Subscribe( o => Password = "" );
		}

		private void Test() {
			AnotarLogger.Trace( "Method: 'Void Test()'. Line: ~162. " );
			// IsTesting stays true for the whole attempt, which keeps IsSuccessfull false; the
			// finally block resets it even when the attempt throws.
			IsTesting = true;
			try {
				Error = null;
				IsIncorrectUrl = false;
				IsException = false;

				// CollectSettings builds a Uri from the URL text, so a malformed URL surfaces here
				// as a UriFormatException.
				var conn = CollectSettings();
				// When all four values equal the live connection's settings, only Connect is
				// called and nothing is saved.
				if ( _connection.Settings.EasyProjectsRoot == conn.EasyProjectsRoot
					&& _connection.Settings.UserName == conn.UserName
					&& _connection.Settings.Password == conn.Password
					&& _connection.Settings.UseWindowsCredential == conn.UseWindowsCredential ) {

					_connection.Connect();
				}
				else {
					EasyProjectsConnection.TryConnection( conn );
					// Saving runs only after TryConnection returns without throwing, so settings
					// that failed the attempt are never stored.
					_settingsManager.SaveSettings( conn );
				}
				IsValid = true;
			}
			catch ( UriFormatException ) {
				IsValid = false;
				Error = "Easy Projects URL is incorrect";
				throw;
			}
			catch ( WebException exception ) {
				// Only a failure to reach the host marks the URL as incorrect, and IsValid keeps
				// its earlier value. Any other web failure, such as a rejected login, clears
				// IsValid instead.
				if ( exception.Status == WebExceptionStatus.ConnectFailure ) {
					IsIncorrectUrl = true;
				}
				else {
					IsValid = false;
				}
				Error = exception.Message;
				IsException = true;
				throw;
			}
			catch ( Exception exception ) {
				IsValid = false;
				Error = exception.Message;
				IsException = true;
				throw;
			}
			finally {
				IsTesting = false;
			}
		}

		public IClientSettings CollectSettings() {
			// Starts from the loaded settings so that fields this screen does not edit keep their
			// stored values. Only the four login values are overwritten.
			var settings = _settingsManager.LoadSettings();
			settings.EasyProjectsRoot = new Uri( EasyProjectsRoot );
			settings.UserName = UserName;
			settings.Password = Password;
			settings.UseWindowsCredential = IsUseWindowsCredential;
			return settings;
		}

		public static ValidationResult IsUrlIsDefault( string url ) {
			if ( url == null ) {
				throw new ArgumentNullException( "url" );
			}
			// Whitespace, or text equal to the DefaultValue string on EasyProjectsRoot ignoring
			// case, fails with the "required" message.
			if ( string.IsNullOrWhiteSpace( url ) || string.Equals( url, "http://www.oureasyprojects.net/xxxx", StringComparison.InvariantCultureIgnoreCase ) ) {
				return new ValidationResult( "Easy Projects URL is required" );
			}
			return ValidationResult.Success;
		}

		public static ValidationResult IsUrlIsAbsolute( string url ) {
			if ( url == null ) {
				throw new ArgumentNullException( "url" );
			}
			try {
				var result = new Uri( url );
				if ( result.IsAbsoluteUri == false ) {
					throw new Exception();
				}
			}
			catch ( Exception ) {
				return new ValidationResult( "Easy Projects URL is incorrect" );
			}
			return ValidationResult.Success;
		}
	}
}
