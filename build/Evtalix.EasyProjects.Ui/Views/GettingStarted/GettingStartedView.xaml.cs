using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.GettingStarted
{
    /// <summary>
    /// The getting-started wizard: the active page with Back, Next and Finish.
    /// </summary>
    public partial class GettingStartedView : UserControl
    {
        public GettingStartedView()
        {
            InitializeComponent();
        }
    }
}
