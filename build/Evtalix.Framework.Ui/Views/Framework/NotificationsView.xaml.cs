using Caliburn.Micro;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Application = System.Windows.Application;

namespace Evtalix.Framework.Ui.Views.Framework
{
    /// <summary>Interaction logic for NotificationsView.xaml</summary>
    public partial class NotificationsView : UserControl
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="NotificationsView"/> class.</summary>
        public NotificationsView()
        {
            // Language is not set here, so this control inherits it from whichever element hosts
            // it.
            InitializeComponent();
        }

        #endregion Constructors
    }
}
