/*
 * Code-behind that only loads the XAML-defined layout in its constructor.
 */
using System.Windows.Controls;

namespace Evtalix.TimeTracker.Ui.Views
{
    public partial class TimeSheetReportView
    {
        public TimeSheetReportView()
        {
            InitializeComponent();
        }
    }
}
