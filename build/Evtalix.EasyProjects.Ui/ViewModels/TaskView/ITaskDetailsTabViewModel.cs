/*
 * Extends the tab contract with activity details and nullable task and project identifiers, so a
 * detail tab can exist before either is set.
 */
using Evtalix.Framework.Ui;
using Evtalix.EasyProjects.Ui.ViewModels;
using Evtalix.Model;
using Evtalix.Services;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public interface ITaskDetailsTabViewModel : ITabViewModel
    {
        ActivityDetails ActivityDetails { get; set; }

        int? TaskId { get; set; }

        int? ProjectId { get; set; }
    }
}
