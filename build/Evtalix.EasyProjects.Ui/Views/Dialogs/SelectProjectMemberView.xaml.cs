using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.Dialogs
{
    /// <summary>
    /// The dialog that picks project members (to assign to a task).
    /// </summary>
    public partial class SelectProjectMemberView : UserControl
    {
        public SelectProjectMemberView()
        {
            InitializeComponent();
        }
    }
}
