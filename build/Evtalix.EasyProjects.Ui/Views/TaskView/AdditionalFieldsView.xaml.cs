using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.TaskView
{
    /// <summary>
    /// The additional fields tab of the task details: estimate, billing and budget of the task.
    /// </summary>
    public partial class AdditionalFieldsView : UserControl
    {
        public AdditionalFieldsView()
        {
            InitializeComponent();
        }
    }
}
