using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.TaskView
{
    /// <summary>
    /// The task details: name, type, status, priority, dates, project, parent and progress, then the tabs.
    /// </summary>
    public partial class TaskDetailsView : UserControl
    {
        public TaskDetailsView()
        {
            InitializeComponent();
        }
    }
}
