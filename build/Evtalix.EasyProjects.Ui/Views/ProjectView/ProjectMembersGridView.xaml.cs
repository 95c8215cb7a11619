using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.ProjectView
{
    /// <summary>
    /// The members grid of the project details, with the commands to add and remove members.
    /// </summary>
    public partial class MembersGridView : UserControl
    {
        public MembersGridView()
        {
            InitializeComponent();
        }
    }
}
