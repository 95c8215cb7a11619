using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.GettingStarted
{
    /// <summary>
    /// The first page of the getting-started wizard: the product's logo.
    /// </summary>
    public partial class WelcomeView : UserControl
    {
        public WelcomeView()
        {
            InitializeComponent();
        }
    }
}
