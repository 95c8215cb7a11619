/*
 * Bridges calendar-view edits and deletions of tasks to the backend. Each handler turns a
 * TaskCalendarEventAdapter into an Activity through CopyTaskFormAdapter, gets a connection from
 * the injected factory and calls InlineEditData. Errors are logged and shown through the message
 * service rather than thrown, and each handler reports its outcome to its caller as a bool.
 */
using System;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Model;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Services;
using Caliburn.Micro.Extras;
using NLog;

namespace Evtalix.Office.Outlook.Ui
{
	public class AppointmentItemEventHandler
	{
		private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// The factory is invoked again on each write or delete; the handler keeps no connection of
		/// its own between calls.
		/// </summary>
		private readonly Func<Task<IConnection>> _connection;
		private readonly IMessageService _messageService;

		public AppointmentItemEventHandler(Func<Task<IConnection>> connection, IMessageService messageService)
		{
			_connection = connection;
			_messageService = messageService;
		}

		/// <summary>
		/// Returns true when the adapter has no task id (nothing is sent) or when any step throws,
		/// and false after a successful update.
		/// </summary>
		public async Task<bool> OnWrite(TaskCalendarEventAdapter taskItem)
		{
			_logger.Trace("OnWrite(@{0})", taskItem?.TaskId);

			try
			{
				var con = await _connection();
				var activity = CopyTaskFormAdapter(taskItem);
                
				if (activity.Id.IsNotEmptyId())
				{
					// Only the name and dates are copied onto the stored activity, so its other
					// fields, including the description, keep their server values.
					var oldActivity = await con.Ui.InlineEditData.GetActivity(activity.Id);
					oldActivity.Name = activity.Name;
					oldActivity.StartDate = activity.StartDate;
					oldActivity.EndDate = activity.EndDate;

					await con.Ui.InlineEditData.UpdateActivity(oldActivity);

					EvtalixApplication.Telemetry.TrackMetric(TelemetryMetric.TaskCalendarEventWrite, 1);
				}
				return activity.Id.IsEmptyId();
			}
			catch (Exception e)
			{
				_logger.Error(e, "An exception has occurred while updating task.");

				await _messageService.ShowAsync(
					$"An exception has occurred while updating task. Details: {e.Message}",
					"Error", MessageButton.OK, MessageImage.Error);

				return true;
			}
			
		}

		/// <summary>
		/// Builds a detached Activity from the adapter; callers test its converted Id with
		/// IsEmptyId or IsNotEmptyId to tell unsaved tasks from saved ones.
		/// </summary>
		private Activity CopyTaskFormAdapter(TaskCalendarEventAdapter adapter)
		{
			var res = new Activity();
			res.Id = adapter.TaskId.ToStringId();
			res.Name = adapter.Name;
			res.Description = adapter.Description;
			res.StartDate = adapter.StartDate;
			res.EndDate = adapter.EndDate;
			
			return res;
		}

		/// <summary>
		/// Returns true unless the user answers Yes; tasks without an id and unit-test runs skip
		/// the prompt and return false.
		/// </summary>
		public bool OnBeforeDelete(TaskCalendarEventAdapter taskItem)
		{
			_logger.Debug("Showing task item deleting confirmation for #{0}", taskItem?.TaskId);

			if (taskItem.TaskId.IsEmptyId())
			{
				_logger.Debug("Skipping delete confirmation: Activity is new. #{0}", taskItem?.TaskId);
				return false;
			}

			// hack: Detect UnitTests
			if (EvtalixApplication.InUnitTestRunner)
			{
				_logger.Debug("UnitTestRunner detected. Skip."); 
				return false;
			}

			return _messageService.Show(string.Format(Evtalix.Resrces.EpUiResx.TaskDelete_Confirmation, taskItem), Evtalix.Resrces.EpUiResx.TaskDelete_Title, MessageButton.YesNo, MessageImage.Question) != MessageResult.Yes;
		}

		/// <summary>
		/// A task without an id is never sent. EntityNotFoundException counts as success because
		/// the activity is already gone. Any other failure is shown to the user after the try block
		/// and yields true.
		/// </summary>
		public async Task<bool> OnDelete(TaskCalendarEventAdapter taskItem)
		{
			Exception awaitException = null;
			try
			{
				if (taskItem.TaskId.IsNotEmptyId())
				{
					var activity = CopyTaskFormAdapter(taskItem);
					var con = await _connection();

					await con.Ui.InlineEditData.DeleteActivity(activity);

					EvtalixApplication.Telemetry.TrackMetric(TelemetryMetric.TaskCalendarEventDelete, 1);
				}
			}
			catch (EntityNotFoundException)
			{
				//it was already deleted
			}
			catch (Exception e)
			{
				_logger.Error(e, "An exception has occurred while deleting task.");
				awaitException = e;
			}

			if (awaitException != null)
			{
				await _messageService.ShowAsync(
					$"An exception has occurred while deleting task. Details: {awaitException.Message}",
					"Error", MessageButton.OK, MessageImage.Error);
				return true;
			}
			return false;
		}
	}
}
