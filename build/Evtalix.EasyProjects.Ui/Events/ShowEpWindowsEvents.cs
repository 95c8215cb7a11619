/*
 * Message handlers that open the task, project and time-sheet windows. Each class is both the
 * message type and its handler. Handle reads any payload from the incoming message and resolves a
 * view model from Caliburn.Micro's IoC. It then sets the task or template that view model should
 * edit and passes it to WindowManager. The new-task, new-issue and new-request handlers differ
 * only in the task type they preset on a blank Activity.
 */
using Evtalix.EasyProjects.Ui.ViewModels;
using Evtalix.EasyProjects.Ui.ViewModels.ProjectView;
using Evtalix.EasyProjects.Ui.ViewModels.TaskView;
using Evtalix.Framework.Ui.Events;
using Evtalix.Model;
using Evtalix.Model.Enums;
using Evtalix.Services;

namespace Evtalix.EasyProjects.Ui.Events
{
    public class ShowEpTimeSheetWindowEvent : StartableUiEventBase<ShowEpTimeSheetWindowEvent>
    {
        /// <summary>
        /// Passes the time-sheet view model type to the base class's ShowSingleWindow; no payload
        /// is read.
        /// </summary>
        public override void Handle(ShowEpTimeSheetWindowEvent message)
        {
            ShowSingleWindow<EpTimeSheetViewModel>();
        }
    }

    public class ShowActivityEvent : StartableUiEventBase<ShowActivityEvent>
    {
        public Activity Activity { get; set; }

        public override void Handle(ShowActivityEvent message)
        {
            // The handler reads values from the message argument, not from its own instance,
            // because the module registers each handler as a single instance.
            var details = Caliburn.Micro.IoC.Get<TaskDetailsViewModel>();
            details.Task = message.Activity;

            WindowManager.ShowWindow(details, "Window");
        }
    }

    public class ShowNewActivityEvent : StartableUiEventBase<ShowNewActivityEvent>
    {
        public int ProjectId { get; set; }
        public string ProjectName { get; set; }

        public override void Handle(ShowNewActivityEvent message)
        {
            var details = Caliburn.Micro.IoC.Get<TaskDetailsViewModel>();

            // A blank Activity is what gets edited, while the template carries the project;
            // ToStringId turns the int project id into the string id form the template expects.
            details.Task = new Activity();
            details.TemplateTask = new ActivityTemplate()
            {
                ProjectId = message.ProjectId.ToStringId(),
                ProjectName = message.ProjectName
            };
            WindowManager.ShowWindow(details, "Window");
        }
    }

    public class ShowNewTaskEvent : StartableUiEventBase<ShowNewTaskEvent>
    {
        public override void Handle(ShowNewTaskEvent message)
        {
            var details = Caliburn.Micro.IoC.Get<TaskDetailsViewModel>();
            // The enum member is cast to int and then converted to a string id, because TaskTypeId
            // holds ids as strings.
            details.Task = new Activity { TaskTypeId = ((int)TaskTypeID.Task).ToStringId() };

            WindowManager.ShowWindow(details, "Window");
        }
    }

    public class ShowNewIssueEvent : StartableUiEventBase<ShowNewIssueEvent>
    {
        public override void Handle(ShowNewIssueEvent message)
        {
            var details = Caliburn.Micro.IoC.Get<TaskDetailsViewModel>();
            details.Task = new Activity { TaskTypeId = ((int)TaskTypeID.Issue).ToStringId() };

            WindowManager.ShowWindow(details, "Window");
        }
    }

    public class ShowNewRequestEvent : StartableUiEventBase<ShowNewRequestEvent>
    {
        public override void Handle(ShowNewRequestEvent message)
        {
            var details = Caliburn.Micro.IoC.Get<TaskDetailsViewModel>();
            details.Task = new Activity { TaskTypeId = ((int)TaskTypeID.Request).ToStringId() };

            WindowManager.ShowWindow(details, "Window");
        }
    }

    public class ShowNewProjectEvent : StartableUiEventBase<ShowNewProjectEvent>
    {
        public override void Handle(ShowNewProjectEvent message)
        {
            var details = Caliburn.Micro.IoC.Get<ProjectDetailsViewModel>();
            // The project view model is shown without the "Window" argument that the task handlers
            // pass.
            WindowManager.ShowWindow(details);
        }
    }
}
