using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.TaskView
{
    /// <summary>
    /// The attachments tab of the task details: the files of the task and those added to it.
    /// </summary>
    public partial class AttachmentsGridView : UserControl
    {
        public AttachmentsGridView()
        {
            InitializeComponent();
        }
    }
}
