/*
 * Code-behind for the time tracker settings control; it only loads the control's XAML.
 */
using System.Windows.Controls;

namespace Evtalix.TimeTracker.Ui.Views
{
    /// <summary>
    ///     Interaction logic for TimeTrackerSettingsView.xaml
    /// </summary>
    public partial class TimeTrackerSettingsView : UserControl
    {
        public TimeTrackerSettingsView()
        {
            InitializeComponent();
        }
    }
}
