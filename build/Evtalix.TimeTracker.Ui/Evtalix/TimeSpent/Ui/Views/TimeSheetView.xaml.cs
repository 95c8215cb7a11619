/*
 * Code-behind for the time sheet grid: the find button shows the grid's search panel, the print
 * button opens a print preview owned by this view, and most cell edits are committed immediately.
 */
#region Usings

using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;

#endregion

namespace Evtalix.TimeSpent.Ui.Views
{
    public partial class TimeSheetView
    {
        public TimeSheetView()
        {
            this.InitializeComponent();
        }

        private void BarItem_OnFindItemClick(object sender, ItemClickEventArgs e)
        {
            this.TableView.ShowSearchPanel(true);
        }

        private void BarItem_OnPrintItemClick(object sender, ItemClickEventArgs e)
        {
            this.TableView.ShowPrintPreview(this);
        }

        private void TableView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            var tableView = sender as TableView;
            if (tableView != null)
            {
                // Every column except SpentMinutes and the select-all column has its editor value
                // posted at once; those two wait for the grid's usual end of editing.
                if (e.Column.FieldName != "SpentMinutes" && e.Column.FieldName != DevExpress.Xpf.Grid.SelectAllColumn.ColumnFieldName)
                {
                    tableView.PostEditor();
                }
            }
        }
    }
}
