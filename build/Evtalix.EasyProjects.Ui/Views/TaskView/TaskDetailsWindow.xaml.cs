using System.Windows;

namespace Evtalix.EasyProjects.Ui.Views.TaskView
{
    /// <summary>
    /// The window the task details open in (the "Window" context of ShowActivityEvent and the new-task events).
    /// </summary>
    public partial class TaskDetailsWindow : Window
    {
        public TaskDetailsWindow()
        {
            InitializeComponent();
        }
    }
}
