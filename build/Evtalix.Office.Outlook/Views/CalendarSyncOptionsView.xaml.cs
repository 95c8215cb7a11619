using System.Windows.Controls;

namespace Evtalix.Office.Outlook.Views
{
    /// <summary>
    /// The calendar settings tab: whether and how calendar events are synced, and which calendar
    /// goes to which project.
    /// </summary>
    public partial class CalendarSyncOptionsView : UserControl
    {
        public CalendarSyncOptionsView()
        {
            InitializeComponent();
        }
    }
}
