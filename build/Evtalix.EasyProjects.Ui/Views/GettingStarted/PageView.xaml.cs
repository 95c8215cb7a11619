using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.GettingStarted
{
    /// <summary>
    /// A page of the getting-started wizard: its picture and text.
    /// </summary>
    public partial class PageView : UserControl
    {
        public PageView()
        {
            InitializeComponent();
        }
    }
}
