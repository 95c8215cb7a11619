/*
 * Code-behind whose constructor only loads the output view's XAML layout.
 */
namespace Evtalix.Framework.Ui.Views.Common
{
    public partial class OutputView
    {
        public OutputView()
        {
            InitializeComponent();
        }

    }
}
