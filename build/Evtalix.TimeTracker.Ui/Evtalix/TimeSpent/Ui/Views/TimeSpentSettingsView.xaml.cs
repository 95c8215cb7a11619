/*
 * Code-behind for the settings view; it only loads the XAML-defined content.
 */
#region Usings

using System.Windows.Controls;

#endregion

namespace Evtalix.TimeSpent.Ui.Views
{
    public partial class TimeSpentSettingsView
    {
        public TimeSpentSettingsView()
        {
            this.InitializeComponent();
        }
    }
}
