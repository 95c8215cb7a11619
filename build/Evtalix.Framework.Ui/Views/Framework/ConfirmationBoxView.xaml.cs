using Caliburn.Micro;
using System.Windows.Markup;
using Evtalix.Framework.Ui.Controls;

namespace Evtalix.Framework.Ui.Views.Framework
{
    /// <summary>Interaction logic for ConfirmationBoxView.xaml</summary>
    public partial class ConfirmationBoxView : Window
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="ConfirmationBoxView"/> class.</summary>
        public ConfirmationBoxView()
        {
            // Unlike the other windows, Language is not set here, so bindings format with WPF's
            // default culture.
            InitializeComponent();
        }

        #endregion Constructors
    }
}
