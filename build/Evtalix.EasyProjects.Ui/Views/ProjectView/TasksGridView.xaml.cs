using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.ProjectView
{
    /// <summary>
    /// The tasks grid of the project details: the project's tasks, to open, add and delete.
    /// </summary>
    public partial class TasksGridView : UserControl
    {
        public TasksGridView()
        {
            InitializeComponent();
        }
    }
}
