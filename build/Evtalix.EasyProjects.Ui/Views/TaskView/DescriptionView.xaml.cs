using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.TaskView
{
    /// <summary>
    /// The description tab of the task details: the description editor of the details screen.
    /// </summary>
    public partial class DescriptionView : UserControl
    {
        public DescriptionView()
        {
            InitializeComponent();
        }
    }
}
