using System.Windows.Controls;

namespace Evtalix.TimeTracker.Ui.Views
{
    /// <summary>
    /// Interaction logic for ToolbarView.xaml
    /// </summary>
    public partial class ToolbarView : UserControl
    {
        /// <summary>
        /// Toolbar content and bindings are defined in the XAML markup.
        /// </summary>
        public ToolbarView()
        {
            InitializeComponent();
        }
    }
}
