/*
 * Contract for view models that hold UI data and a delegate that asynchronously yields a
 * connection.
 */
using System;
using System.Threading.Tasks;
using Evtalix.Model;
using Evtalix.Services;
using Evtalix.Framework.Ui;

namespace Evtalix.EasyProjects.Ui.ViewModels
{
    public interface IUiDataViewModel
    {
        UiData Ui { get; set; }
        Func<Task<IConnection>> GetConnection { get; set; }
    }
}
