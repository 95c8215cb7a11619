using System.Windows.Controls;

namespace Evtalix.Office.Outlook.Views
{
    /// <summary>
    /// The linked-task pane: the task the selected item is linked to, or the choice to create a
    /// task from it or link it to one.
    /// </summary>
    public partial class LinkedTaskPaneView : UserControl
    {
        public LinkedTaskPaneView()
        {
            InitializeComponent();
        }
    }
}
