/*
 * Code-behind whose constructor only loads the license view's XAML layout.
 */
namespace Evtalix.Framework.Ui.Views.Common
{
    public partial class LicenseView
    {
        public LicenseView()
        {
            InitializeComponent();
        }

    }
}
