/*
 * A grid table view that overrides the data-changed hook but only passes the rebuild flag on to
 * the base TableView, so it behaves like a plain TableView.
 */
using System.Windows;
using DevExpress.Xpf.Grid;

namespace Evtalix.Framework.Ui.Controls
{
    public class AutoFitTableView : TableView
    {
        /// <summary>
        /// http://www.devexpress.com/Support/Center/Question/Details/Q243127
        /// </summary>
        /// <param name="rebuildVisibleColumns"></param>
        protected override void OnDataChanged(bool rebuildVisibleColumns)
        {
            base.OnDataChanged(rebuildVisibleColumns);
        }
    }
}
