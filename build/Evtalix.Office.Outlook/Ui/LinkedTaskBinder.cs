/*
 * Shows a task's details in a WPF panel host and pushes edits back when the host item is written.
 * Showing resolves a view model for the task ID and binds it to the host. Unless read-only, it
 * also takes an inline-edit suppression for that ID and runs an after-activation hook.
 * TaskAdapterOnWriteHandler submits the view model's changes behind a progress dialog and moves
 * the suppression to the task's current ID. Closed tears down the view model, the suppression and
 * the view, so Showing must run before any write.
 */
using System;
using System.Windows.Forms;
using Evtalix.EasyProjects.Ui.ViewModels.TaskView;
using Evtalix.EasyProjects.Ui.Views.TaskView;
using Evtalix.Framework;
using Evtalix.Framework.Ui;
using Evtalix.Model;
using Evtalix.Office.Outlook.Addin.FormRegions;
using Evtalix.Services;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Office.Outlook.Ui
{
    public class LinkedTaskBinder
    {
        /// <summary>
        /// Panel host that displays the view and supplies the screen position, size and window
        /// handle for the submit progress dialog.
        /// </summary>
        private readonly WpfPanelHost _elementHost;

        /// <summary>
        /// Inline-edit suppression for the shown task ID; it is only set in editable mode and stays
        /// null when IsReadOnly is true.
        /// </summary>
        private Suppressor<int>.SuppressRegion<int> _suppressor;

        /// <summary>
        /// A TaskPreviewViewModel in read-only mode, otherwise a TaskDetailsViewModel; it is null
        /// after Closed, and the write path expects it to be set.
        /// </summary>
        private TaskDetailsViewModel _viewModel;

        protected int _taskId;

        private static readonly Logger Logger = NLog.LogManager.GetLogger("LinkedTaskBinder");

        public bool IsReadOnly { get; set; }

        #region Initialize / Shutdown


        public LinkedTaskBinder(WpfPanelHost elementHost)
        {
            _elementHost = elementHost;
        }



        public void Showing(int taskId)
        {
            try
            {
                // Stored first because GetRegionViewModel reads _taskId to build the task stub.
                _taskId = taskId;
                if (IsReadOnly)
                {
                    // Read-only mode takes no suppression and skips the after-activation hook.
                    _viewModel = GetRegionViewModel<TaskPreviewViewModel>();
                }
                else
                {
                    _viewModel = GetRegionViewModel<TaskDetailsViewModel>();
                    _suppressor = Suppressor.InlineEdit.SuppressFor(taskId);
                }
                _elementHost.SetViewModel<TaskDetailsView>(_viewModel);
                if (!IsReadOnly)
                {
                    TaskViewModel_AfterActivation(_viewModel);
                }
            }
            catch (Exception ex)
            {
                // A failure while resolving or binding is logged and shown in the bug-report
                // window instead of propagating; the debug line below still runs.
                Logger.Error(ex, @"Error while showing custom Form Region.");
                ReportABugListener.ShowReportBugWindow(ex);
            }
            Logger.Debug("TaskFormRegion initialized.");
        }

        /// <summary>
        /// Runs once after an editable view is bound; it is empty here, and TaskAdapterBinder
        /// overrides it.
        /// </summary>
        protected virtual void TaskViewModel_AfterActivation(TaskDetailsViewModel viewModel)
        {
        }


        protected virtual T GetRegionViewModel<T>() where T : TaskDetailsViewModel
        {
            Logger.Trace($"GetRegionViewModel: {typeof(T).Name}");
            // Resolved by type from the Caliburn.Micro IoC container with no key, then given a new
            // Activity that carries only the ID.
            T viewModel = IoC.Get<T>(null);
            TaskDetailsViewModel taskFormRegionViewModel = viewModel;
            taskFormRegionViewModel.Task = new Activity { Id = _taskId.ToStringId() };

            return viewModel;
        }


        public virtual void Closed()
        {
            // Deactivates with close set to true, then disposes and closes; the null checks let
            // Closed run even when Showing failed before a view model was set.
            _viewModel?.Deactivate(true);
            if (_viewModel != null)
            {
                _viewModel.Dispose();
                _viewModel.TryClose();
            }
            _viewModel = null;
            if (_suppressor != null)
            {
                // Disposing ends the inline-edit suppression for the task ID.
                _suppressor.Dispose();
                _suppressor = null;
            }

            _elementHost.ReleaseView();
            Logger.Debug("Closed.");
        }

        #endregion


        #region Write Task

        /// <summary>
        /// Wraps a ref-bool cancel callback in CancelEventArgs that start as false and copies
        /// Cancel back; TaskAdapterOnWrite sets it to true only when submitting throws.
        /// </summary>
        protected void TaskAdapterOnWriteHandler(ref bool cancel)
        {
            var args = new System.ComponentModel.CancelEventArgs(false);
            TaskAdapterOnWrite(args);
            if (args.Cancel) Logger.Trace("Signal to cancel Write for #{0}", _taskId);
            cancel = args.Cancel;
        }

        private void TaskAdapterOnWrite(System.ComponentModel.CancelEventArgs args)
        {
            var VM = _viewModel;

            // Skips existing tasks under global suppression, preview mode and a new task with no
            // data changes; each early return leaves Cancel false, so the write goes ahead.
            if (!VM.IsNew && Suppressor.Global.IsSuppressedFor(VM.Task.Id.ToId()))
            {
                Logger.Trace("TaskItem.OnWrite: Suppressed [#{0}]", _taskId);
                return;
            }
            if (VM.IsPreviewMode)
            {
                Logger.Trace("TaskItem.OnWrite: Skip in PreviewMode.");
                return;
            }
            if (VM.IsNew && !VM.IsDataChanged)
            {
                Logger.Trace("TaskItem.OnWrite: Skip initial write for new task.");
                return;
            }
            try
            {
                Logger.Debug("TaskItem.OnWrite: Submitting changes...");

                // The host's screen position, size and window handle are passed with
                // SubmitModelAsync and the submitting text to ExecuteWithProgressDialog.
                var controlPosition = _elementHost.Location;
                var posSreen = _elementHost.PointToScreen(controlPosition);
                var X = posSreen.X;
                var W = _elementHost.Width;
                var Y = posSreen.Y;
                var H = _elementHost.Height;
                var OwnerWindows = _elementHost.Handle;

                var text = Resrces.EpUiResx.TaskView_WaitIndicator_Submitting;

                UiExecuteExtensions.ExecuteWithProgressDialog(
                    Logger, VM.SubmitModelAsync,
                    text, OwnerWindows, X, W, Y, H,
                    nameof(TaskAdapterOnWrite));

                // Only in editable mode: after submit, the task may carry a different ID, so the
                // old suppression is disposed and a new one is taken for the current ID. An empty
                // ID keeps the old one.
                if (_suppressor != null)
                {
                    // Expire prev suppression, and suppress for new ID.
                    if ((VM.Task?.Id.ToId()).IsNotEmptyOrNullId())
                    {
                        _suppressor.Dispose();
                        _suppressor = Suppressor.InlineEdit.SuppressFor(VM.Task.Id.ToId());
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "TaskItem.OnWrite: Exception.");
                // The exception is not rethrown; it reaches the caller only through the cancel
                // flag.
                args.Cancel = true;
            }
        }

        #endregion

    }
}
