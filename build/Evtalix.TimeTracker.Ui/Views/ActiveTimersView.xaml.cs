using System.Windows.Controls;

namespace Evtalix.TimeTracker.Ui.Views
{
    /// <summary>
    /// Interaction logic for ActiveTimersView.xaml
    /// </summary>
    public partial class ActiveTimersView : UserControl
    {
        /// <summary>
        /// There is no code-behind logic. Behaviour comes from the XAML and the bound view model.
        /// </summary>
        public ActiveTimersView()
        {
            InitializeComponent();
        }
    }
}
