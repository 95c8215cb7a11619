/*
 * Shows a task as a read-only preview built on the task details view model. The constructor passes
 * false to the base and sets IsPreviewMode. The design-time, synchronous bind and submit hooks are
 * overridden with empty bodies, so the base versions of these steps do not run. OnModelBindAsync
 * copies display fields from Task, wraps the task's priority, type and status names in one-item
 * lists so the selectors have an entry to show, and then disables the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.Framework.Common;
using Evtalix.Framework.Ui.Code;
using Evtalix.Model;
using Evtalix.Framework.Core;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public class TaskPreviewViewModel : TaskDetailsViewModel
    {
        private WebBrowserService _webBrowserService;
        public WebBrowserService WebBrowserService
        {
            get => _webBrowserService;
            set
            {
                if (Equals(_webBrowserService, value))
                    return;
                _webBrowserService = value;
                OnPropertyChanged(() => WebBrowserService);
            }
        }

        /// <summary>
        /// The inverse of IsNew.
        /// </summary>
        public bool IsExist => !IsNew;

        public void ReloadAction()
        {
        }

        protected override void InitOnDesign()
        {
        }

        public TaskPreviewViewModel() : base(false)
        {
            IsPreviewMode = true;
        }

        protected override void OnInitialize()
        {
            // In preview the description is rendered as HTML only.
            DescriptionViewModel.TypeOfRichText = TypeOfRichText.HtmlOnly;
        }

        protected override void OnModelBind()
        {
        }

        protected override async System.Threading.Tasks.Task OnModelBindAsync()
        {
            // The field copying runs inside Task.Run, and IsEnabled is set only after it
            // completes.
            await System.Threading.Tasks.Task.Run(() =>
            {
                Name = Task.Name;
                TaskType = Task.TaskTypeName;
                StartDate = Task.StartDate;
                EndDate = Task.EndDate;
                Progress = Task.Progress;
                DescriptionViewModel.Description = Description = Task.Description;
                // Each list holds one entry carrying just the task's name, which is enough for the
                // matching Selected property to point at a displayable item.
                Priorities = new List<Priority> { new Priority { Name = Task.PriorityName } };
                TaskTypes = new List<TaskType> { new TaskType { Name = Task.TaskTypeName } };
                TaskStatuses = new List<TaskStatus> { new TaskStatus { Name = Task.TaskStatusName } };
                SelectedPriority = Priorities.First();
                SelectedTaskStatus = TaskStatuses.First();
                SelectedTaskType = TaskTypes.First();
                // The lookups get an id and a display name directly, with no search performed.
                ProjectLookUp.SetDisplayValue(Task.ProjectId, Task.ProjectName);
                ActivityLookUp.SetDisplayValue(Task.ParentId, Task.ParentName);
            });
            IsEnabled = false;
        }

        protected override void OnSubmitModel()
        {
        }
    }
}
