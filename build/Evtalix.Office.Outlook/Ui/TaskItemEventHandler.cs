/*
 * Handles deleting and saving Outlook task items by pushing them to a remote activity service
 * through an awaited connection factory. OnBeforeDelete asks the user to confirm the delete, and
 * OnDelete removes the activity on the server. OnWrite either inserts a new activity or merges
 * selected fields into the latest server copy. OnDelete and OnWrite catch failures, log them and
 * show an error dialog instead of throwing, then report the outcome as a bool.
 */
using System;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Model;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Resrces;
using Evtalix.Services;
using Caliburn.Micro.Extras;
using NLog;

namespace Evtalix.Office.Outlook.Ui
{
    public class TaskItemEventHandler
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The factory is awaited on every operation and its result is not cached here, so each
        /// call uses whatever connection it returns at that moment.
        /// </summary>
        private readonly Func<Task<IConnection>> _connection;
        private readonly IMessageService _messageService;

        public TaskItemEventHandler(Func<Task<IConnection>> connection, IMessageService messageService)
        {
            _connection = connection;
            _messageService = messageService;
        }

        /// <summary>
        /// Returns false without asking when the task has no server id yet or when running under a
        /// unit test runner. Otherwise it returns true when the user answers anything other than
        /// Yes.
        /// </summary>
        public async Task<bool> OnBeforeDelete(TaskAdapter taskItem)
        {
            _logger.Debug("Showing task item deleting confirmation for #{0}", taskItem?.TaskId);
            if (taskItem.TaskId.IsEmptyId())
            {
                _logger.Debug("Skipping delete confirmation: Activity is new. #{0}", taskItem?.TaskId);
                return false;
            }

            if (EvtalixApplication.InUnitTestRunner)
            {
                _logger.Debug("UnitTestRunner detected. Skip.");
                return false;
            }

            var questionResult = await _messageService.ShowAsync(
                    string.Format(EpUiResx.TaskDelete_Confirmation, taskItem), EpUiResx.TaskDelete_Title,
                    MessageButton.YesNo, MessageImage.Question);

            return questionResult != MessageResult.Yes;
        }

        /// <summary>
        /// The server activity is deleted only when the task already has an id, since a task that
        /// was never saved has nothing to delete. Returns true only after an unexpected failure,
        /// once the error dialog has been shown.
        /// </summary>
        public async Task<bool> OnDelete(TaskAdapter taskItem)
        {
            Exception error = null;
            try
            {
                if (taskItem.TaskId.IsNotEmptyId())
                {
                    var activity = ActivityChangesPropagator.CopyTaskFormAdapter(taskItem);
                    var con = await _connection();
                    await con.Ui.InlineEditData.DeleteActivity(activity);
                    EvtalixApplication.Telemetry.TrackMetric(TelemetryMetric.EasyProjectsTaskDeleted, 1L);
                }
            }
            catch (EntityNotFoundException)
            {
                //that is ok. do not alert or do not block
            }
            catch (Exception e)
            {
                _logger.Error(e, "An exception has occurred while deleting task.");
                error = e;
            }

            // The dialog is shown after the try/catch, using the captured exception. A missing
            // entity is swallowed above, so it produces neither a dialog nor a true result.
            if (error != null)
            {
                await _messageService.ShowAsync(
                    string.Format("An exception has occurred while deleting task. Details: {0}", error.Message),
                    "Error", MessageButton.OK, MessageImage.Error);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when saving failed, or when the copied activity still has an empty Id after
        /// the insert or update. Returns false otherwise.
        /// </summary>
        public async Task<bool> OnWrite(TaskAdapter taskItem)
        {
            _logger.Trace("OnWrite(@{0})", taskItem?.TaskId);
            try
            {
                var con = await _connection();
                var activity = ActivityChangesPropagator.CopyTaskFormAdapter(taskItem);

                //this is new?
                if (taskItem.TaskId.IsEmptyId())
                {
                    await con.Ui.InlineEditData.InsertActivity(activity);
                }
                else
                {
                    // An existing task is not sent as copied. Instead the latest server version is
                    // fetched and only the fields assigned below are overwritten, so server-side
                    // fields the adapter does not carry are kept.
                    var latestActivity = await con.Ui.InlineEditData.GetActivity(taskItem.TaskId.ToStringId());
                    var taskDetails = await con.Ui.GetActivityDetails(taskItem.TaskId.ToStringId());
                    latestActivity.Name = activity.Name;
                    //Complete in easy mapped to TaskStatus
                    if (taskItem.TaskStatusCompleted)
                    {
                        // Completion has no direct field, so it is written as the default closed
                        // status for this task type and the activity's workflow. If no such status
                        // exists, the server's current status is left unchanged.
                        var defaultClosedTaskstatus = await con.Ui.InlineEditData.AccountInfo.DefaultClosedTaskStatus(taskItem.TaskTypeId.ToStringId(), taskDetails?.Activity.WorkflowId);
                        if (defaultClosedTaskstatus != null)
                        {
                            latestActivity.TaskStatusId = defaultClosedTaskstatus.Id;
                            latestActivity.TaskStatusName = defaultClosedTaskstatus.Name;
                        }
                    }
                    else
                    {
                        // Only the status id is copied in this branch; the status name stays as
                        // the server had it.
                        latestActivity.TaskStatusId = activity.TaskStatusId;
                    }
                    latestActivity.Progress = activity.Progress;
                    latestActivity.PriorityId = activity.PriorityId;
                    latestActivity.HoursLeft = activity.HoursLeft;
                    latestActivity.EstimatedHours = activity.EstimatedHours;
                    latestActivity.StartDate = activity.StartDate;
                    latestActivity.EndDate = activity.EndDate;
                    if (con.Metadata.IsBillableSupported)
                    {
                        // Billed is written only when the account supports billing and the server
                        // copy is marked Billable. For any other billing type, the adapter's value
                        // is ignored.
                        if (latestActivity.BillingType == BillingType.Billable)
                        {
                            latestActivity.Billed = activity.Billed;
                        }
                    }
                    await con.Ui.InlineEditData.UpdateActivity(latestActivity);
                    // Counted only after UpdateActivity completes without throwing; inserts are
                    // not counted.
                    EvtalixApplication.Telemetry.TrackMetric(TelemetryMetric.EasyProjectsTaskChanged, 1L);
                }

                return activity.Id.IsEmptyId();
            }
            catch (Exception e)
            {
                _logger.Error(e, "An exception has occurred while updating task.");

                await _messageService.ShowAsync(
                    string.Format("An exception has occurred while updating task. Details: {0}", e.Message),
                    "Error", MessageButton.OK, MessageImage.Error);
                return true;
            }
        }
    }
}
