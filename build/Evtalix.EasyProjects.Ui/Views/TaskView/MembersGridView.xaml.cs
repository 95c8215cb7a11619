using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.TaskView
{
    /// <summary>
    /// The members tab of the task details: the assignees, with the commands to add and remove them.
    /// </summary>
    public partial class MembersGridView : UserControl
    {
        public MembersGridView()
        {
            InitializeComponent();
        }
    }
}
