/*
 * Holds the outgoing-mail settings: the recipient and sender addresses, the SMTP server, port and
 * SSL flag, and the SMTP credentials. Each property stores its value and raises a change
 * notification only when the value differs. Defaults are declared with System.ComponentModel
 * DefaultValue attributes, and the password property is also marked with ProtectedString.
 */
using System.ComponentModel;
using Evtalix.Framework.Settings.Provider;

namespace Evtalix.Framework.Settings
{
	public class MailSettings : NotifyObjectBase
	{
		private string _toMailAddress;
		private string _fromMailAddress;
		private bool _smtpRequiresSSL;
		private string _smtpServer;
		private int _smtpPort;
		private string _smtpUserName;
		private string _smtpPassword;

		[DefaultValue(@"support@mailhost.example")]
		public string ToMailAddress
		{
			get
			{
				return _toMailAddress;
			}
			set
			{
				// The static string.Equals is null-safe and compares ordinally, so setting an
				// equal string, or null over null, returns without a notification.
				if (string.Equals(_toMailAddress, value))
				{
					return;
				}

				_toMailAddress = value;
				NotifyOfPropertyChange(nameof(ToMailAddress));
			}
		}

		[DefaultValue(@"no-reply@mailhost.example")]
		public string FromMailAddress
		{
			get
			{
				return _fromMailAddress;
			}
			set
			{
				if (string.Equals(_fromMailAddress, value))
				{
					return;
				}

				_fromMailAddress = value;
				NotifyOfPropertyChange(nameof(FromMailAddress));
			}
		}

		[DefaultValue(false)]
		public bool SmtpRequiresSSL
		{
			get
			{
				return _smtpRequiresSSL;
			}
			set
			{
				if (value == _smtpRequiresSSL)
				{
					return;
				}

				_smtpRequiresSSL = value;
				NotifyOfPropertyChange(nameof(SmtpRequiresSSL));
			}
		}

		[DefaultValue(@"smtp.sendgrid.net")]
		public string SmtpServer
		{
			get
			{
				return _smtpServer;
			}
			set
			{
				if (string.Equals(_smtpServer, value))
				{
					return;
				}
				
				_smtpServer = value;
				NotifyOfPropertyChange(nameof(SmtpServer));
			}
		}

		/// <summary>
		/// Defaults to port 25; because the value is an int, the early return compares by value.
		/// </summary>
		[DefaultValue(25)]
		public int SmtpPort
		{
			get
			{
				return _smtpPort;
			}
			set
			{
				if (value == _smtpPort)
				{
					return;
				}

				_smtpPort = value;
				NotifyOfPropertyChange(nameof(SmtpPort));
			}
		}

		[DefaultValue(@"apikey")]
		public string SmtpUserName
		{
			get
			{
				return _smtpUserName;
			}
			set
			{
				if (string.Equals(_smtpUserName, value))
				{
					return;
				}
				
				_smtpUserName = value;
				NotifyOfPropertyChange(nameof(SmtpUserName));
			}
		}

		/// <summary>
		/// ProtectedString has no members, so any special handling of this value is done by
		/// whatever code looks for the attribute.
		/// </summary>
		[DefaultValue(@"YOUR_SMTP_API_KEY")]
		[ProtectedString]
		public string SmtpPassword
		{
			get
			{
				return _smtpPassword;
			}
			set
			{
				if (string.Equals(_smtpPassword, value))
				{
					return;
				}
				
				_smtpPassword = value;
				NotifyOfPropertyChange(nameof(SmtpPassword));
			}
		}
	}
}
