/*
 * Shows the state of one account connection in a WPF view: whether it is connected, the company
 * name, address and logo, and the current user's name, role and avatar. The connection-taking
 * constructor binds the connection's Connected stream to IsConnected and builds OpenUrlCommand,
 * which is enabled only while Url has visible text. SubscribeData then asks the connection for
 * account info, the company logo, the current user and that user's avatar, and binds each result
 * to a property. Image streams are decoded into frozen BitmapImage objects before they are
 * assigned. The parameterless constructor only fills in sample text for the designer.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

using Evtalix.Framework.Common;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Model;
using Evtalix.Services;
using ReactiveUI;
using ReactiveUI.Xaml;

using NullGuard;

namespace Evtalix.Framework.Ui.ViewModels.Connection.Ep
{
    public class ConnectionInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Null when the parameterless constructor is used, so SubscribeData only works on an
        /// instance built with a connection.
        /// </summary>
        private readonly EasyProjectsConnection _connection;
        private bool _isConnected;
        private bool _isConfigured;
        private BitmapImage _avatar;
        private BitmapImage _companyLogo;
        private string _userName ;
        private string _roleName ;
        private string _companyName ;
        private string _url ;
        private Exception _thrownException  ;
        private ReactiveCommand _openUrlCommand;
        private ReactiveCommand _connectCommand;
        private ReactiveCommand _logoffCommand;

        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                // Skipping equal values means a Connected stream that repeats the same state
                // raises no extra change notifications.
                if (_isConnected == value)
                    return;

                _isConnected = value;
                NotifyOfPropertyChange("IsConnected");
            }
        }

        public bool IsConfigured
        {
            get { return _isConfigured; }
            set
            {
                if (_isConfigured == value)
                    return;

                _isConfigured = value;
                NotifyOfPropertyChange("IsConfigured");
            }
        }
        
        public BitmapImage Avatar
        {
            get { return _avatar; }
            set
            {
                // This compares references, so each newly decoded BitmapImage raises a
                // notification even when the picture is unchanged.
                if (_avatar == value)
                    return;

                _avatar = value;
                NotifyOfPropertyChange("Avatar");
            }
        }

        public BitmapImage CompanyLogo
        {
            get { return _companyLogo; }
            set
            {
                if (_companyLogo == value)
                    return;

                _companyLogo = value;
                NotifyOfPropertyChange("CompanyLogo");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                // Ordinal comparison makes case count, so "admin" replacing "Admin" still
                // notifies.
                if (string.Equals(_userName, value, StringComparison.Ordinal))
                    return;

                _userName = value;
                NotifyOfPropertyChange("UserName");
            }
        }

        /// <summary>
        /// NullGuard's AllowNull lets this property be set to null, as it is also on Url.
        /// </summary>
        [AllowNull]
        public string RoleName
        {
            get { return _roleName; }
            set
            {
                if (string.Equals(_roleName, value, StringComparison.Ordinal))
                    return;

                _roleName = value;
                NotifyOfPropertyChange("RoleName");
            }
        }

        public string CompanyName
        {
            get { return _companyName; }
            set
            {
                if (string.Equals(_companyName, value, StringComparison.Ordinal))
                    return;

                _companyName = value;
                NotifyOfPropertyChange("CompanyName");
            }
        }

        [AllowNull]
        public string Url
        {
            get { return _url; }
            set
            {
                if (string.Equals(_url, value, StringComparison.Ordinal))
                    return;

                _url = value;
                NotifyOfPropertyChange("Url");
            }
        }

        public Exception ThrownException
        {
            get { return _thrownException; }
            set
            {
                if (_thrownException == value)
                    return;

                _thrownException = value;
                NotifyOfPropertyChange("ThrownException");
            }
        }

        public ReactiveCommand OpenUrlCommand
        {
            get { return _openUrlCommand; }
            set
            {
                if (_openUrlCommand == value)
                    return;

                _openUrlCommand = value;
                NotifyOfPropertyChange("OpenUrlCommand");
            }
        }

        public ReactiveCommand ConnectCommand
        {
            get { return _connectCommand; }
            set
            {
                if (_connectCommand == value)
                    return;

                _connectCommand = value;
                NotifyOfPropertyChange("ConnectCommand");
            }
        }

        public ReactiveCommand LogoffCommand
        {
            get { return _logoffCommand; }
            set
            {
                if (_logoffCommand == value)
                    return;

                _logoffCommand = value;
                NotifyOfPropertyChange("LogoffCommand");
            }
        }

        public ConnectionInfoViewModel()
        {
            // Only the text properties get designer samples; the commands and images stay null
            // because there is no connection.
            if (IsInDesignMode)
            {
                UserName    = "Administrator";
                RoleName    = "Administrators";
                CompanyName = "Evtalix Software";
                Url         = "http://oureasyprojects.com/xxxxxxxx";
            }
        }

        public ConnectionInfoViewModel(EasyProjectsConnection connection)
        {
            if ((connection == null))
                throw new ArgumentNullException("connection");

            _connection = connection;

            // The binding keeps IsConnected in step with every value the connection publishes, for
            // as long as the subscription lives.
            _connection.Connected
                .BindTo(this, v => v.IsConnected);

            // The command's can-execute state follows Url: null, "" or "   " disable it, and any
            // text with a non-space character enables it.
            OpenUrlCommand = new ReactiveCommand(this.WhenAny(v => v.Url, change => !string.IsNullOrWhiteSpace(change.Value)));
            // Url is read when the command runs, not when the subscription is made, so the latest
            // bound address is the one opened.
            OpenUrlCommand.Subscribe(o => WebBrowserService.OpenUrlInDefaultBrowser(new Uri(Url)));
        }

        /// <summary>
        /// Every call adds a new set of subscriptions and requests, so calling it twice binds the
        /// same properties twice.
        /// </summary>
        protected void SubscribeData()
        {
            // Publish shares one account-info result between the two bindings below. Nothing is
            // requested until Connect, so both bindings are attached first and both see the value.
            var accountInfo = _connection.Account.GetAccountInfo()
                .Publish();

            accountInfo
                .Select(x => x.Company)
                .BindTo(this, vm => vm.CompanyName);

            accountInfo
                .Select(x => x.ApplicationRoot)
                .BindTo(this, vm => vm.Url);

            // Starts the shared account-info request now that both subscribers are in place.
            accountInfo.Connect();

            // The logo has only one consumer, so it is not published.
            _connection.Account.GetCompanyLogo()
                .Select(stream =>
                {
                    var img = new BitmapImage();
                    img.BeginInit();
                    img.StreamSource = stream;
                    // OnLoad reads the whole stream during EndInit, so the image does not depend
                    // on the stream afterwards. Freeze makes it immutable, so it can be used by a
                    // thread other than the one that decoded it.
                    img.CacheOption  = BitmapCacheOption.OnLoad;
                    img.EndInit();
                    img.Freeze();
                    return img;
                })
                .BindTo(this, vm => vm.CompanyLogo);

            // Same publish-then-connect pattern as the account info: the name, role and avatar
            // bindings share one current-user result.
            var currentUser = _connection.GetCurrentUser()
                .Publish();

            currentUser.Select(x => x.Name)
                .BindTo(this, vm => vm.UserName);

            currentUser.Select(x => x.RoleName)
                .BindTo(this, vm => vm.RoleName);

            // The user id from the current-user result is passed to LoadAvatar, and each stream
            // that returns is decoded the same way as the logo.
            currentUser.Select(x => x.UserId)
                .SelectMany(id => _connection.Users.LoadAvatar(id))
                .Select(stream =>
                {
                    var img = new BitmapImage();
                    img.BeginInit();
                    img.StreamSource = stream;
                    img.CacheOption  = BitmapCacheOption.OnLoad;
                    img.EndInit();
                    img.Freeze();
                    return img;
                })
                .BindTo(this, vm => vm.Avatar);

            // Starts the single current-user request after all three bindings are attached.
            currentUser.Connect();
        }
    }
}
