/*
 * Code-behind whose constructor only loads the license detail XAML layout.
 */
namespace Evtalix.Framework.Ui.Views.Common
{
    public partial class LicenseDetailView
    {
        public LicenseDetailView()
        {
            InitializeComponent();
        }

    }
}
