using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Evtalix.Framework.Common;
using Evtalix.Framework.Core;
using Evtalix.Framework.Events;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Resrces;

namespace Evtalix.Framework.Ui.ViewModels.Common
{
	/// <summary>
	///     Represents a view model for reporting a bug.
	/// </summary>
	public class ReportABugViewModel : ViewModelBase, ITabItem, INotifyPanel
	{
		#region Fields

		private readonly IMailService _mailService;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportABugViewModel"/> class.
		/// </summary>
		/// <param name="mailService">The service for sending mail.</param>
		public ReportABugViewModel(IMailService mailService)
		{
			_mailService = mailService;
			DisplayName = UiResx.ReportABugView_Title;
		}

		/// <summary>
		///     Initializes new instance of <see cref="ReportABugViewModel"/>.
		/// </summary>
		protected ReportABugViewModel()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the email address which will be 'From' in
		/// sent errors report.
		/// </summary>
		[Required]
		public string Email { get; set; }

		/// <summary>
		/// Gets or sets the exception.
		/// </summary>
		public Exception Exception { get; set; }

		/// <summary>
		/// Gets or sets the message which will be send.
		/// </summary>
		[Required]
		public string Message { get; set; }

		/// <summary>
		/// Gets or sets the notifications view model.
		/// </summary>
		/// <value>The notifications view model.</value>
		public NotificationsViewModel NotificationsViewModel { get; set; }

		/// <summary>
		/// Gets or sets the send command.
		/// Send error report.
		/// </summary>
		/// <value>The send command.</value>
		public DelegateCommand SendCommand { get; set; }

		/// <summary>
		/// Gets or sets the show logs command.
		/// </summary>
		/// <value>The show logs command.</value>
		public DelegateCommand ShowLogsCommand { get; set; }

		#endregion

		#region Overrides of ViewModelBase

		/// <summary>
		/// Called when [initialize].
		/// </summary>
		protected override void OnInitialize()
		{
			base.OnInitialize();

			// Sending is enabled only when both Message and Email are non-null. Empty strings
			// still pass this check.
			SendCommand = new DelegateAsyncCommand(() => Send(), () => Message != null && Email != null);

			ShowLogsCommand = new DelegateCommand(() => ShowLogs());

			// This overwrites any Message set earlier with a body built from Exception, so
			// Exception has to be assigned before the view model is initialized.
			var report = ReportABugRequest.BuildBody(Exception);

			// add error details to the error message
			Message = report.ToString();
		}

		#endregion

		#region Methods

		private async Task Send()
		{
			using (BusyWatcher.GetTicket())
			{
				// Disable logging, if there is any log message will be dead lock from Flush.
				using (NLog.LogManager.DisableLogging())
				{
					// In case of error occured in the logger
					NLog.LogManager.Flush();
					// The log file is attached after the flush above, so it includes the latest
					// entries.
					await _mailService.SendToEvtalix(Email, ReportABugListener.MailSubject, Message, new[] { ReportABugRequest.GetLogFilePath() });
				}
				// The tab closes only after a successful send. If sending throws, the exception
				// leaves the method and the tab stays open.
				TryClose();
			}
		}

		private void ShowLogs()
		{
			var pathFile = ReportABugRequest.GetLogFilePath();
			// Flushing before opening lets the viewer show entries still held by NLog.
			NLog.LogManager.Flush();
			WebBrowserService.OpenTextFile(pathFile);
		}

		#endregion
	}
}
