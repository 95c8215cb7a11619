/*
 * Code-behind whose constructor only loads the About view's XAML layout.
 */
namespace Evtalix.Framework.Ui.Views.Common
{
    public partial class AboutView 
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
