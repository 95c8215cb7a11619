/*
 * Code-behind that loads the help view and sizes its viewer.
 */
namespace Evtalix.Framework.Ui.Views.Common
{
    public partial class HelpView
    {
        public HelpView()
        {
            InitializeComponent();
            // Reapplies the two-pages-across fit on every Loaded event.
            viewer.Loaded += (sender, args) => { viewer.FitToMaxPagesAcross(2); };
        }
    }
}
