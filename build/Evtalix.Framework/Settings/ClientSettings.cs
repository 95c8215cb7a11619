/*
 * Holds the service connection settings as a change-notifying object: the target, the root URL,
 * the credential mode and its secrets, an offline flag and an expiry date. Each setter returns
 * early when the value is unchanged; otherwise it stores the value and raises notifications.
 * Setters whose property feeds the configuration check notify IsNotConfigured first, so bound
 * views re-read that computed value. IsNotConfigured checks IsDefaultConnectionSettings, then
 * Service, then the first enabled credential mode in the order API key, SSO, Windows credential,
 * and finally falls back to user name and password.
 */
using Evtalix.Framework.Settings.Provider;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using Evtalix.Framework.Licensing;

namespace Evtalix.Framework.Settings
{
  // Service connection settings
  public class ClientSettings : NotifyObjectBase
  {
    private ConnectTo _connectTo;
    [DefaultValue(ConnectTo.NotConfigured)]
    public ConnectTo Service
    {
      get { return _connectTo; }
      set
      {
        if (_connectTo == value)
          return;
        _connectTo = value;
        // IsNotConfigured has no setter, so every input it reads must raise its change here.
        NotifyOfPropertyChange(nameof(IsNotConfigured));
        NotifyOfPropertyChange(nameof(Service));
      }
    }

    private Uri _serviceUrl;
    [DefaultValue("https://YourUrl/")]
    public Uri EasyProjectsRoot
    {
      get { return _serviceUrl; }
      set
      {
        // Uri overloads ==, so assigning an equivalent Uri counts as unchanged and raises nothing.
        if (_serviceUrl == value)
          return;
        _serviceUrl = value;
        NotifyOfPropertyChange(nameof(IsNotConfigured));
        NotifyOfPropertyChange(nameof(EasyProjectsRoot));
      }
    }

    private bool _ignoreSslError;
    [DefaultValue(true)]
    public bool IgnoreSslErrors
    {
      get { return _ignoreSslError; }
      set
      {
        if (_ignoreSslError == value)
          return;
        _ignoreSslError = value;
        // IsNotConfigured is not notified because the configuration check never reads this flag.
        NotifyOfPropertyChange(nameof(IgnoreSslErrors));
      }
    }

    private string _password;
    [DefaultValue("")]
    [ProtectedString]
    public string Password
    {
      get { return _password; }
      set
      {
        // The comparison is ordinal, so a change of case counts as a new value, and null and ""
        // are treated as different.
        if (string.Equals(_password, value, StringComparison.Ordinal))
          return;
        _password = value;
        NotifyOfPropertyChange(nameof(IsNotConfigured));
        NotifyOfPropertyChange(nameof(Password));
      }
    }

    private string _accessToken;
    [DefaultValue("")]
    [ProtectedString]
    public string AccessToken
    {
      get { return _accessToken; }
      set
      {
        if (string.Equals(_accessToken, value, StringComparison.Ordinal))
          return;
        _accessToken = value;
        NotifyOfPropertyChange(nameof(IsNotConfigured));
        NotifyOfPropertyChange(nameof(AccessToken));
      }
    }


    private string _refreshToken;
    [DefaultValue("")]
    [ProtectedString]
    public string RefreshToken
    {
      get { return _refreshToken; }
      set
      {
        if (string.Equals(_refreshToken, value, StringComparison.Ordinal))
          return;
        _refreshToken = value;
        NotifyOfPropertyChange(nameof(IsNotConfigured));
        NotifyOfPropertyChange(nameof(RefreshToken));
      }
    }
    private bool _useSSO;
    [DefaultValue(false)]
    public bool UseSSO
    {
      get { return _useSSO; }
      set
      {
        if (_useSSO == value)
          return;
        _useSSO = value;
        NotifyOfPropertyChange(nameof(IsNotConfigured));
        NotifyOfPropertyChange(nameof(UseSSO));
      }
    }


    private string _userName;
    [DefaultValue("")]
    public string UserName
    {
      get { return _userName; }
      set
      {
        if (string.Equals(_userName, value, StringComparison.Ordinal))
          return;
        _userName = value;
        NotifyOfPropertyChange(nameof(IsNotConfigured));
        NotifyOfPropertyChange(nameof(UserName));
      }
    }

    private string _apiKey;
    [DefaultValue("")]
    public string ApiKey
    {
      get { return _apiKey; }
      set
      {
        if (string.Equals(_apiKey, value, StringComparison.Ordinal))
          return;
        _apiKey = value;
        NotifyOfPropertyChange(nameof(IsNotConfigured));
        NotifyOfPropertyChange(nameof(ApiKey));
      }
    }

    private bool _useApiKey;
    [DefaultValue(false)]
    public bool UseApiKey
    {
      get { return _useApiKey; }
      set
      {
        if (_useApiKey == value)
          return;
        _useApiKey = value;
        NotifyOfPropertyChange(nameof(IsNotConfigured));
        NotifyOfPropertyChange(nameof(UseApiKey));
      }
    }

    private bool _useWindowsCredential;
    [DefaultValue(false)]
    public bool UseWindowsCredential
    {
      get { return _useWindowsCredential; }
      set
      {
        if (_useWindowsCredential == value)
          return;
        _useWindowsCredential = value;
        NotifyOfPropertyChange(nameof(IsNotConfigured));
        NotifyOfPropertyChange(nameof(UseWindowsCredential));
      }
    }

    public bool IsNotConfigured
    {
      get
      {
        // Pointing at the product's default URL, or having no URL at all, counts as not
        // configured here.
        if (IsDefaultConnectionSettings())
          return true;

        // A NotConfigured service also counts as not configured.
        if (Service == ConnectTo.NotConfigured)
        {
          return true;
        }

        // Only the first enabled mode decides the result: with UseApiKey true and a blank ApiKey
        // the result is true, even if SSO tokens are present.
        if (UseApiKey)
        {

          return string.IsNullOrWhiteSpace(ApiKey);
        }

        if (UseSSO)
        {
          // Either token is enough: AccessToken "" with RefreshToken "abc" gives false, meaning
          // configured.
          if (!string.IsNullOrWhiteSpace(AccessToken) || !string.IsNullOrWhiteSpace(RefreshToken))
            return false;
          return true;
        }

        if (UseWindowsCredential)
        {
          // Windows credentials need only a user name; Password is not consulted.
          return string.IsNullOrWhiteSpace(UserName);
        }

        // Plain credentials count as configured if either field is non-blank, so UserName "x" with
        // an empty Password gives false.
        return (string.IsNullOrWhiteSpace(UserName) && string.IsNullOrWhiteSpace(Password));
      }
    }

    private DateTime? _expireDate;
    [DefaultValue((string)null)]
    public DateTime? ExpireDate
    {
      get { return _expireDate; }
      set
      {
        // Nullable == is true when both sides are null, so clearing an already-null date raises
        // nothing.
        if (ExpireDate == value)
          return;
        _expireDate = value;
        NotifyOfPropertyChange(nameof(ExpireDate));
      }
    }

    private bool _offlineMode;
    [DefaultValue(false)]
    public bool OfflineMode
    {
      get { return _offlineMode; }
      set
      {
        if (_offlineMode == value)
          return;
        // Offline mode does not feed IsNotConfigured, so only its own change is raised.
        _offlineMode = value;
        NotifyOfPropertyChange(nameof(OfflineMode));
      }
    }

    /// <summary>
    /// The names of the properties, as SettingChanged.CheckForSettings takes them.
    /// </summary>
    public static class Properties
    {
      /// <summary>
      /// This is a compile-time constant, so callers can match the property name without a string
      /// literal.
      /// </summary>
      public const string OfflineMode = nameof(ClientSettings.OfflineMode);
    }

    public bool IsDefaultConnectionSettings()
    {
      // A null EasyProjectsRoot yields null through ?. and ?? turns that into true, so a missing
      // URL counts as default; otherwise AbsoluteUri is compared with DefaultServiceUrl ignoring
      // case.
      return EasyProjectsRoot?.AbsoluteUri?.Equals(ProductInfo.Current.DefaultServiceUrl, StringComparison.InvariantCultureIgnoreCase) ?? true;
    }
  }
}
