/*
 * DevExpress table view that best-fits its columns whenever a data change rebuilds the visible
 * columns.
 */
namespace Evtalix.Framework.Ui.Controls
{
    using DevExpress.Xpf.Grid;

    public class AutoFitTableView : TableView
    {
        public AutoFitTableView()
        {
            this.UseLightweightTemplates = UseLightweightTemplates.None;
        }

        protected override void OnDataChanged(bool rebuildVisibleColumns)
        {
            // Base handling runs first, so the columns are rebuilt before they are measured.
            base.OnDataChanged(rebuildVisibleColumns);
            if (rebuildVisibleColumns)
            {
                this.BestFitColumns();
            }
        }
    }
}
