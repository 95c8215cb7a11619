using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.GettingStarted
{
    /// <summary>
    /// The page of the getting-started wizard that asks for the service's web address.
    /// </summary>
    public partial class ServiceWebAddressView : UserControl
    {
        public ServiceWebAddressView()
        {
            InitializeComponent();
        }
    }
}
