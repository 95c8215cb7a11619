/*
 * Tree list counterpart of the auto-fitting table view: it uses full templates instead of
 * lightweight ones and best-fits its columns after each data change that rebuilds the visible
 * columns.
 */
namespace Evtalix.Framework.Ui.Controls
{
    using DevExpress.Xpf.Grid;

    public class AutoFitTreeListView : TreeListView
    {
        public AutoFitTreeListView()
        {
            this.UseLightweightTemplates = UseLightweightTemplates.None;
        }

        protected override void OnDataChanged(bool rebuildVisibleColumns)
        {
            base.OnDataChanged(rebuildVisibleColumns);
            if (rebuildVisibleColumns)
            {
                this.BestFitColumns();
            }
        }
    }
}
