using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.TaskView
{
    /// <summary>
    /// The description of the task with its history, newest first.
    /// </summary>
    public partial class TaskHistoryView : UserControl
    {
        public TaskHistoryView()
        {
            InitializeComponent();
        }
    }
}
