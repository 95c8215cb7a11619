/*
 * Reacts to property changes on an Outlook task adapter by updating related fields, looking values
 * up on the remote service where needed. ProcessPropertyChange dispatches on the property name.
 * Completion updates the task status, project name resolves the project id, due date is copied to
 * the end date, and importance is mapped to a priority. Remote lookups run through the active
 * explorer's progress dialog. CompleteChanged holds the global suppressor for the task id while it
 * writes, so ProcessPropertyChange ignores changes to that task until the region is disposed.
 */
using System;
using System.Threading.Tasks;
using Evtalix.Model;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Services;
using Microsoft.Office.Interop.Outlook;
using NLog;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Ui
{
    public partial class TaskItemInlineChangesObserver
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private Func<Task<IConnection>> _connection;
        private readonly OlApplicationWrapper _olApp;

        public TaskItemInlineChangesObserver(Func<Task<IConnection>> connection, OlApplicationWrapper olApp)
        {
            _connection = connection;
            _olApp = olApp;
        }

        /// <summary>
        /// 	Emmited when property is changed within the app itself.
        /// </summary>
        public void ProcessPropertyChange(TaskAdapter task, string name)
        {
            // Returns early while a suppression region for this task id is open, such as the one
            // CompleteChanged holds. Changes to the unique id are also ignored.
            if (Suppressor.Global.IsSuppressedFor(task.TaskId) || name == TaskAdapter.PropertyUniqueID)
            {
                return;
            }

            if (name == "Complete")
            {
                try
                {
                    _olApp.ExecuteWithProgressDialogForActiveExplorer(async () => { await CompleteChanged(task); }, _logger,
                        nameof(ProcessPropertyChange));
                }
                catch (System.Exception e)
                {
                    _logger.Error(e, "An exception occurred");
                }
            }

            if (name == "ProjectName")
            {
                _olApp.ExecuteWithProgressDialogForActiveExplorer(async () =>
                {
                    // The project is looked up by the name set on the adapter, and only its id is
                    // written back.
                    var project = await (await _connection()).Ui.InlineEditData.GetProjectByName(task.ProjectName);
                    task.ProjectId = project.Id.ToId();
                }, _logger, nameof(ProcessPropertyChange));
            }

            if (name == "DueDate")
            {
                // No remote call is needed here, so the Outlook due date is copied straight into
                // EndDate after conversion by WrapOutlookDateTime.
                task.EndDate = task.TaskItem.DueDate.WrapOutlookDateTime();
            }
            if (name == "Importance")
            {
                // This variable is filled by the lambda below, and the adapter is changed only
                // when a priority was actually obtained.
                Priority priority = null;
                _olApp.ExecuteWithProgressDialogForActiveExplorer(async () =>
                {
                    priority = await GetPriority(task.TaskItem.Importance);
                }, _logger, nameof(ProcessPropertyChange));

                if (priority != null)
                {
                    task.PriorityName = priority.Name;
                    task.PriorityId = priority.Id.ToId();
                }

            }
        }

        protected async Task CompleteChanged(TaskAdapter taskAdapter)
        {
            // Completion is read from the underlying Outlook TaskItem. isCompleted then decides
            // whether the closed or the open default status is requested below.
            var item = taskAdapter.Item as TaskItem;
            var isCompleted = item.Complete;
            var taskTypeId = taskAdapter.TaskTypeId;
            using (Suppressor.Global.SuppressFor(taskAdapter.TaskId))
            {
                var connection = await _connection();
                var accountInfo = connection.AccountInfo;
                var taskDetails =
                    await (await _connection()).Ui.GetActivityDetails(taskAdapter.TaskId.ToStringId());
                // The default status depends on both the task type and the activity's workflow,
                // which is why the details are fetched. A null details result passes a null
                // workflow id.
                Evtalix.Model.TaskStatus defaultTaskstatus;
                if (isCompleted)
                {
                    defaultTaskstatus =
                        await accountInfo.DefaultClosedTaskStatus(taskTypeId.ToStringId(), taskDetails?.Activity.WorkflowId);
                }
                else
                {
                    defaultTaskstatus =
                        await accountInfo.DefaultTaskStatus(taskTypeId.ToStringId(), taskDetails?.Activity.WorkflowId);
                }

                // When there is no default status, nothing is changed, not even Progress.
                if (defaultTaskstatus == null) { return; }
                if (!isCompleted)
                {
                    // Reopening a task resets its progress to 0; completing a task leaves progress
                    // as it is.
                    taskAdapter.Progress = 0;
                }
                // The setters are called only when the value differs, so an unchanged id or name
                // is not written to the adapter again.
                if (taskAdapter.TaskStatusId != defaultTaskstatus.Id.ToId())
                {
                    taskAdapter.TaskStatusId = defaultTaskstatus.Id.ToId();
                }
                if (taskAdapter.TaskStatusName != defaultTaskstatus.Name)
                {
                    taskAdapter.TaskStatusName = defaultTaskstatus.Name;
                }
            }
        }

        private async Task<Priority> GetPriority(OlImportance importance)
        {
            var priority = await (await _connection()).Ui.InlineEditData.GetFromPredefined(ImportanceToPriority(importance));
            return priority;
        }

        /// <summary>
        /// Maps Outlook importance one-to-one; for example, olImportanceHigh gives Priorities.High.
        /// Any other value throws InvalidOperationException.
        /// </summary>
        public static Priorities ImportanceToPriority(OlImportance importance)
        {
            switch (importance)
            {
                case OlImportance.olImportanceHigh: return Priorities.High;
                case OlImportance.olImportanceLow: return Priorities.Low;
                case OlImportance.olImportanceNormal: return Priorities.Normal;
                default: throw new InvalidOperationException();
            }
        }
    }
}
