using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.TaskView
{
    /// <summary>
    /// The custom fields tab of the task details: each field of the task with its values.
    /// </summary>
    public partial class CustomFieldsView : UserControl
    {
        public CustomFieldsView()
        {
            InitializeComponent();
        }
    }
}
