using System.Windows.Controls;

namespace Evtalix.Framework.Ui.Views.Common
{
    /// <summary>Interaction logic for LicenseDetailView.xaml</summary>
    public partial class LicenseDetailView : UserControl
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="LicenseDetailView"/> class.</summary>
        public LicenseDetailView()
        {
            // This control is the add-in settings tab that FrameworkUiXamlModule registers with
            // LicenseDetailViewModel.
            InitializeComponent();
        }

        #endregion Constructors
    }
}
