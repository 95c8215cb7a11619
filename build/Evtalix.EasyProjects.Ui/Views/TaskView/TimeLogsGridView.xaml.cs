using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.TaskView
{
    /// <summary>
    /// The time logs tab of the task details: the time logged on the task, and logging more for a week.
    /// </summary>
    public partial class TimeLogsGridView : UserControl
    {
        public TimeLogsGridView()
        {
            InitializeComponent();
        }
    }
}
