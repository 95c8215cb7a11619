/*
 * Code-behind for a grid view whose toolbar click handlers open the TableView's search panel or a
 * print preview of its rows.
 */
using System.Windows.Controls;
using DevExpress.Xpf.Bars;

namespace Evtalix.TimeTracker.Ui.Views
{
    /// <summary>
    /// Interaction logic for TimeTrackerUsersListView.xaml
    /// </summary>
    public partial class TimeTrackerUsersListView
    {
        public TimeTrackerUsersListView()
        {
            InitializeComponent();
        }

        private void BarItem_OnFindItemClick(object sender, ItemClickEventArgs e)
        {
            // The true argument moves focus into the search panel once it is shown.
            this.TableView.ShowSearchPanel(true);
        }

        private void BarItem_OnPrintItemClick(object sender, ItemClickEventArgs e)
        {
            // This view is passed as the owner element of the preview window.
            this.TableView.ShowPrintPreview(this);
        }
    }
}
