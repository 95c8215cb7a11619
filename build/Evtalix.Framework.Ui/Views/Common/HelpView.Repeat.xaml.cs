using Caliburn.Micro;
using Evtalix.Framework.Ui.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Evtalix.Framework.Ui.Views.Common
{
    /// <summary>Interaction logic for HelpView.xaml</summary>
    public partial class HelpView : Controls.Window
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="HelpView"/> class.</summary>
        public HelpView()
        {
            InitializeComponent();
            // Fitting needs the viewer's laid-out size, which the constructor lacks; Loaded may
            // fire again, refitting each time.
            viewer.Loaded += (sender, args) =>
            {
                viewer.FitToMaxPagesAcross(2);
            };
        }

        #endregion Constructors
    }
}
