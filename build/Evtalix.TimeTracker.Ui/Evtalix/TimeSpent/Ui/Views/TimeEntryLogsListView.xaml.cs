/*
 * Code-behind for the time entry log window, wiring two toolbar items to the grid's TableView.
 */
using Evtalix.Framework.Ui.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;

namespace Evtalix.TimeSpent.Ui.Views
{
    /// <summary>
    /// Interaction logic for TimeEntryLogsListView.xaml
    /// </summary>
    public partial class TimeEntryLogsListView : Window
    {
        public TimeEntryLogsListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the grid's search panel.
        /// </summary>
        private void BarItem_OnFindItemClick(object sender, ItemClickEventArgs e) 
        {
            TableView.ShowSearchPanel(true);
        }

        /// <summary>
        /// Shows the grid's print preview with this window as its owner.
        /// </summary>
        private void BarItem_OnPrintItemClick(object sender, ItemClickEventArgs e)
        {
            TableView.ShowPrintPreview(this);
        }
    }
}
