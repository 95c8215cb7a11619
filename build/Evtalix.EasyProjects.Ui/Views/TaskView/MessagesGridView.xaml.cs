using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.TaskView
{
    /// <summary>
    /// The comments tab of the task details: the comments, newest first, and the box to post one.
    /// </summary>
    public partial class MessagesGridView : UserControl
    {
        public MessagesGridView()
        {
            InitializeComponent();
        }
    }
}
