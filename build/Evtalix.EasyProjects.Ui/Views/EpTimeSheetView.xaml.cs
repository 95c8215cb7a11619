using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views
{
    /// <summary>
    /// The time sheet that sends the tracked time to the service: list, preview of the selection, results.
    /// </summary>
    public partial class EpTimeSheetView : UserControl
    {
        public EpTimeSheetView()
        {
            InitializeComponent();
        }
    }
}
