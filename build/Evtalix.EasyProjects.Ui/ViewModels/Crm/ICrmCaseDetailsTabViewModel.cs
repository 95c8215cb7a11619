/*
 * Contract for a tab view model tied to a CRM case and a project, both identified by strings.
 */
using Evtalix.EasyProjects.Ui.ViewModels.TaskView;
using Evtalix.Model;
using Evtalix.Framework.Ui;

namespace Evtalix.EasyProjects.Ui.ViewModels.Crm
{
    public interface ICrmCaseDetailsTabViewModel : ITabViewModel
    {
        string CrmCaseId { get; set; }

        string ProjectId { get; set; }
    }
}
