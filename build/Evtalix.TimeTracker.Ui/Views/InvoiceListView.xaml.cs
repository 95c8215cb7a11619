/*
 * Code-behind for an invoice grid window. Toolbar items open the grid's search panel and print
 * preview. Cell edits are committed as each value changes, except in the SpentMinutes and
 * select-all columns.
 */
using Evtalix.Framework.Ui.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;

namespace Evtalix.TimeTracker.Ui.Views
{
    /// <summary>
    /// Interaction logic for InvoicesListView.xaml
    /// </summary>
    public partial class InvoicesListView : Window
    {
        public InvoicesListView()
        {
            InitializeComponent();
        }

        private void BarItem_OnFindItemClick(object sender, ItemClickEventArgs e)
        {
            TableView.ShowSearchPanel(true);
        }

        private void BarItem_OnPrintItemClick(object sender, ItemClickEventArgs e)
        {
            TableView.ShowPrintPreview(this);
        }

        private void TableView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            var tableView = sender as TableView;
            if (tableView == null)
                return;

            // PostEditor pushes the editor's value into the row at once. SpentMinutes and
            // select-all edits are not posted here and commit through the grid's normal editing.
            if (e.Column.FieldName != "SpentMinutes" && e.Column.FieldName != SelectAllColumn.ColumnFieldName)
                tableView.PostEditor();
        }
    }
}
