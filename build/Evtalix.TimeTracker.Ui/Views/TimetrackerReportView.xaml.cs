/*
 * Code-behind for the time tracker report window; it only loads the window's XAML.
 */
using Evtalix.Framework.Ui.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Printing;
using System.Windows.Controls;

namespace Evtalix.TimeTracker.Ui.Views
{
    public partial class TimeTrackerReportView : Window
    {
        public TimeTrackerReportView()
        {
            InitializeComponent();
        }
    }
}
