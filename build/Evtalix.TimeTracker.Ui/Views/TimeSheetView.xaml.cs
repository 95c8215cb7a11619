/*
 * Code-behind for a time sheet grid window. Toolbar items open search and print preview, and cell
 * edits are posted immediately except in the Duration and select-all columns.
 */
using Evtalix.Framework.Ui.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;

namespace Evtalix.TimeTracker.Ui.Views
{
    public partial class TimeSheetView : Window
    {
        public TimeSheetView()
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

            // Every other column commits on each change. Duration and select-all columns are left
            // to the grid's normal commit.
            if (e.Column.FieldName != "Duration" && e.Column.FieldName != DevExpress.Xpf.Grid.SelectAllColumn.ColumnFieldName)
                tableView.PostEditor();
        }
    }
}
