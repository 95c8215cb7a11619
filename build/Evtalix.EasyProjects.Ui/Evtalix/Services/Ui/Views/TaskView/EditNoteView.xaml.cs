using System.Windows.Controls;

namespace Evtalix.Services.Ui.Views.TaskView
{
    /// <summary>
    /// The note tab of the task details: the note's text, whether it is private, and posting it.
    /// </summary>
    public partial class EditNoteView : UserControl
    {
        public EditNoteView()
        {
            InitializeComponent();
        }
    }
}
