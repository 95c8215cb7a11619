using Caliburn.Micro;
using System.Windows.Controls;

namespace Evtalix.Framework.Ui.Views.Common
{
    /// <summary>Interaction logic for AppCardView.xaml</summary>
    public partial class AppCardView : UserControl
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="AppCardView"/> class.</summary>
        public AppCardView()
        {
            // Named elements from the XAML exist only after this call; Language is inherited from
            // the host.
            InitializeComponent();
        }

        #endregion Constructors
    }
}
