using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.GettingStarted
{
    /// <summary>
    /// The last page of the getting-started wizard: the connection tab, to log in.
    /// </summary>
    public partial class ConnectionCheckView : UserControl
    {
        public ConnectionCheckView()
        {
            InitializeComponent();
        }
    }
}
