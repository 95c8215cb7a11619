using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.ProjectView
{
    /// <summary>
    /// The attachments grid of the project details: the files of the project and those added to it.
    /// </summary>
    public partial class AttachmentsGridView : UserControl
    {
        public AttachmentsGridView()
        {
            InitializeComponent();
        }
    }
}
