using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.TaskView
{
    /// <summary>
    /// The read-only preview of a task: its names, dates, progress and description.
    /// </summary>
    public partial class TaskPreviewView : UserControl
    {
        public TaskPreviewView()
        {
            InitializeComponent();
        }
    }
}
