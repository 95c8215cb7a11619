using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views
{
    /// <summary>
    /// The command bars of a grid view model (its Bars), as rows of buttons; far-aligned ones at the right.
    /// </summary>
    public partial class BarsPanel : UserControl
    {
        public BarsPanel()
        {
            InitializeComponent();
        }
    }
}
