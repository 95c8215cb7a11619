using System.Windows.Controls;

namespace Evtalix.Framework.Ui.Views.Settings
{
    /// <summary>Interaction logic for MetaSettingsView.xaml</summary>
    public partial class MetaSettingsView : UserControl
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="MetaSettingsView"/> class.</summary>
        public MetaSettingsView()
        {
            // Loads the paired XAML; named elements stay null until this has run.
            InitializeComponent();
        }

        #endregion Constructors
    }
}
