/*
 * Describes one notification for binding: its time, NLog level, message, optional exception,
 * user-error flag and special kind, raising change notifications only when a value actually
 * changes.
 */
using System;
using System.Diagnostics;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Framework.Ui
{
	/// <summary>
	/// The debugger shows date, level and message for each instance.
	/// </summary>
	[DebuggerDisplay("{NotifyDate} {Level} {Message}")]
	public class NotificationData : NotifyObjectBase
	{
		public NLog.LogLevel Level
		{
			get { return level; }
			set
			{
				if (level == value)
				{
					return;
				}

				level = value;
				// NotifyLevel is computed from Level, so both names are announced when Level
				// changes.
				NotifyOfPropertyChange("NotifyLevel");
				NotifyOfPropertyChange("Level");
			}
		}

		private NLog.LogLevel level;

		public NotifyLevel NotifyLevel
		{
			get
			{
				// Only Error and Warn have their own NotifyLevel; Info, Fatal and every other
				// level map to NotImplemetedYet.
				if (Level == LogLevel.Error)
				{
					return NotifyLevel.Error;
				}
				if (Level == LogLevel.Warn)
				{
					return NotifyLevel.Warn;
				}

				return NotifyLevel.NotImplemetedYet;
			}
		}

		public SpecialNotify SpecialType
		{
			get { return specialType; }
			set
			{
				if (specialType == value)
				{
					return;
				}

				specialType = value;
				// IsSpecial is derived from SpecialType, so it is announced as well.
				NotifyOfPropertyChange("IsSpecial");
				NotifyOfPropertyChange("SpecialType");
			}
		}

		private SpecialNotify specialType;

		public string Message
		{
			get { return message; }
			set
			{
				if (string.Equals(message, value, StringComparison.Ordinal))
				{
					return;
				}

				message = value;
				NotifyOfPropertyChange("Message");
			}
		}

		private string message;

		public bool IsUserError
		{
			get { return isUserError; }
			set
			{
				if (isUserError == value)
				{
					return;
				}

				isUserError = value;
				NotifyOfPropertyChange("IsUserError");
			}
		}

		private bool isUserError;

		public DateTime NotifyDate
		{
			get { return notifyDate; }
			set
			{
				if (DateTime.Equals(notifyDate, value))
				{
					return;
				}

				notifyDate = value;
				NotifyOfPropertyChange("NotifyDate");
			}
		}

		private DateTime notifyDate;

		public Exception Exception
		{
			get { return exception; }
			set
			{
				if (Equals(exception, value))
				{
					return;
				}

				exception = value;
				NotifyOfPropertyChange("Exception");
			}
		}

		private Exception exception;

		public bool IsSpecial
		{
			get { return SpecialType != SpecialNotify.None; }
		}
	}
}
