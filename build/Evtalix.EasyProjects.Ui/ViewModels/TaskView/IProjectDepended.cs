/*
 * Task detail tab contract whose only extra member begins a data refresh.
 */
using System.Windows;
using Evtalix.Model;
using Evtalix.Services;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public interface IProjectDepended : ITaskDetailsTabViewModel
    {
        void BeginRefreshData();
    }
}
