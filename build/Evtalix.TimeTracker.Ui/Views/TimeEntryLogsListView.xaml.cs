/*
 * Code-behind whose toolbar handlers open the grid TableView's search panel or its print preview.
 */
using DevExpress.Xpf.Bars;

namespace Evtalix.TimeTracker.Ui.Views
{
    public partial class TimeEntryLogsListView
    {
        public TimeEntryLogsListView()
        {
            InitializeComponent();
        }

        private void BarItem_OnFindItemClick(object sender, ItemClickEventArgs e)
        {
            // Passing true also moves keyboard focus into the search panel.
            this.TableView.ShowSearchPanel(true);
        }

        private void BarItem_OnPrintItemClick(object sender, ItemClickEventArgs e)
        {
            this.TableView.ShowPrintPreview(this);
        }
    }
}
