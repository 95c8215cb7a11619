/*
 * Delivers messages and exceptions to the nearest notification panel above a view model: starting
 * at Owner, it walks the Parent chain and hands the data to each INotifyPanel until one reports it
 * handled it. Plain and special messages are created at Info level and dropped silently if no
 * panel takes them. An exception no panel takes is logged, shown in the bug-report window and
 * thrown again wrapped in InvalidOperationException. The clear operations reach every panel in the
 * chain, and RegisterCommand ties a command's clearing and exceptions to this class.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Evtalix.Framework;
using NLog;
using System.Reflection;

namespace Evtalix.Framework.Ui
{
	public class Notificator
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		public IViewModelBase Owner { get; set; }

		public Notificator(IViewModelBase owner)
		{
			this.Owner = owner;
		}

		public void AddMessage(string message)
		{
			var data = new NotificationData
			{
				NotifyDate = DateTime.Now,
				Level = LogLevel.Info,
				Message = message
			};

			NotifyPanel(notifyPanel => notifyPanel.NotificationsViewModel.ProcessNotification(data));
		}


		public void AddSpecialMessage(SpecialNotify special)
		{
			AddSpecialMessage(string.Empty, special);
		}

		public void AddSpecialMessage(string message, SpecialNotify special)
		{
			var data = new NotificationData
			{
				NotifyDate = DateTime.Now,
				Level = LogLevel.Info,
				SpecialType = special,
				Message = message
			};

			NotifyPanel(notifyPanel => notifyPanel.NotificationsViewModel.ProcessNotification(data));
		}

		public void AddException(Exception exception)
		{
			// An AggregateException is split and each inner exception is reported on its own,
			// recursively, so nested aggregates are flattened.
			if (exception is AggregateException)
			{
				foreach (var ex in (exception as AggregateException).InnerExceptions)
				{
					AddException(ex);
				}
				return;
			}

			// One TargetInvocationException layer is removed, exposing the exception raised by the
			// invoked method.
			if (exception is TargetInvocationException)
			{
				exception = exception.InnerException;
			}

			PopUpException(exception);

			_logger.Debug("Exception processed. {0}", exception.Message);
		}

		/// <summary>
		/// Exceptions not judged user errors get the inner exception's message after "Details:".
		/// For a EvtalixException, IsFinalDetails decides instead, and IsUserException is written
		/// back onto it.
		/// </summary>
		private static NotificationData GetNotificationData(Exception exception)
		{
			var userException = IsUserException(exception);
			var displayDetails = !userException;

			var evtalixException = exception as EvtalixException;
			if (evtalixException != null)
			{
				// Writing the result back means a later IsUserException call on the same exception
				// returns true at its first check when it was judged a user error.
				evtalixException.IsUserException = userException;
				displayDetails = !evtalixException.IsFinalDetails;
			}

			string message = exception.Message;
			if (displayDetails)
			{
				// For example, message Save failed with inner message Timeout becomes Save failed,
				// a newline, then Details: Timeout.
				message += exception.InnerException != null ? "\nDetails: " + exception.InnerException.Message : string.Empty;
			}

			var notificationData = new NotificationData
			{
				NotifyDate = DateTime.Now,
				Level = LogLevel.Error,
				IsUserError = userException,
				Message = message,
				Exception = exception
			};
			return notificationData;
		}

		public static bool IsUserException(Exception exception)
		{
			var evtalixException = exception as EvtalixException;
			if (evtalixException != null && evtalixException.IsUserException)
			{
				return true;
			}

			// ToString includes type names, messages and inner exceptions, so a phrase matches
			// wherever it appears in that text; a message reading Response status code does not
			// indicate success: 404 (Not Found) matches two of the checks.
			var exceptionIsUserExceptionDetect = exception.ToString();
			if (exceptionIsUserExceptionDetect.Contains("Incorrect username or password"))
			{
				return true;
			}
			if (exceptionIsUserExceptionDetect.Contains("404 (Not Found)"))
			{
				return true;
			}
			if (exceptionIsUserExceptionDetect.Contains("WebException: Unauthorized"))
			{
				return true;
			}
			if (exceptionIsUserExceptionDetect.Contains("Response status code does not indicate success"))
			{
				return true;
			}
			if (exceptionIsUserExceptionDetect.Contains("MessageRegistrationException"))
			{
				return true;
			}
			if (exceptionIsUserExceptionDetect.Contains("moved or deleted"))
			{
				return true;
			}
			if (exceptionIsUserExceptionDetect.Contains("invalid or missing"))
			{
				return true;
			}
			return false;
		}


		[DebuggerStepThrough]
		private void PopUpException(Exception exception)
		{
			// GetNotificationData runs only when a panel is reached, once for each panel tried.
			if (
				!
				NotifyPanel(
					notifyPanel => notifyPanel.NotificationsViewModel.ProcessNotification(GetNotificationData(exception))))
			{
				string messageDetails = string.Format("Can't find NotifyPanel for: {0}", Owner.GetType().Name);
				_logger.Error(messageDetails);

				var messageException = new InvalidOperationException(messageDetails, exception);
				// The window gets the original exception, while the thrown exception wraps it
				// under the missing-panel message.
				ReportABugListener.ShowReportBugWindow(exception);

				throw messageException;
			}
		}

		private bool NotifyPanel(Func<INotifyPanel, bool> notify)
		{
			// Panels are tried from the nearest ancestor outward; the walk ends at the first
			// callback returning true, and false is returned if none does or the chain holds no
			// panel.
			var processed = false;
			IViewModelBase parent = Owner;
			while (parent != null)
			{
				var panel = parent as INotifyPanel;
				if (panel != null)
				{
					processed = notify(panel);
					if (processed)
					{
						break;
					}
				}

				parent = parent.Parent;
			}

			return processed;
		}

		public void Clear()
		{
			NotifyPanel(
					notifyPanel =>
					{
						notifyPanel.NotificationsViewModel.Clear();
						// Returning false keeps the walk going, so every panel up the chain is
						// cleared.
						return false;
					});
		}

		public void ClearAll()
		{
			NotifyPanel(
					notifyPanel =>
					{
						notifyPanel.NotificationsViewModel.ClearAll();
						return false;
					});
		}

		public void ClearSpecial(SpecialNotify specialNotify)
		{
			NotifyPanel(
					notifyPanel =>
					{
						notifyPanel.NotificationsViewModel.ClearSpecial(specialNotify);
						return false;
					});
		}

		public void RegisterCommand(IDelegateCommandBase command)
		{
			// Clear is passed to SubscribeBefore, and each ExceptionThrown from the command goes
			// to AddException, which throws when no panel takes it.
			command.SubscribeBefore(Clear);
			command.ExceptionThrown += (sender, exception) => AddException(exception);
		}
	}
}
