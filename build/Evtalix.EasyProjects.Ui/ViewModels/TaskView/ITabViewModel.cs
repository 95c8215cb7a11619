/*
 * Base contract for every tab view model: connection metadata, enabled and changed flags, an
 * integer ordering number, and asynchronous submission of its model.
 */
using System.Threading.Tasks;
using Evtalix.Framework.Ui;
using Evtalix.EasyProjects.Ui.ViewModels;
using Evtalix.Model;
using Evtalix.Services;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public interface ITabViewModel : IViewModelBase
    {
        ConnectionMetadata Metadata { get; set; }

        bool IsEnabled { get; }

        bool IsDataChanged { get; }

        int TabOrder { get; }

        Task SubmitModelAsync();
    }
}
