/*
 * Code-behind whose constructor only loads the bug-report view's XAML layout.
 */
namespace Evtalix.Framework.Ui.Views.Common
{
    public partial class ReportABugView
    {
        public ReportABugView()
        {
            InitializeComponent();
        }
    }
}
