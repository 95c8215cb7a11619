using Caliburn.Micro;
using System.Globalization;
using System.Windows.Markup;
using Evtalix.Framework.Ui.Controls;

namespace Evtalix.Framework.Ui.Views.Common
{
    /// <summary>Interaction logic for LicenseView.xaml</summary>
    public partial class LicenseView : Window
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="LicenseView"/> class.</summary>
        public LicenseView()
        {
            InitializeComponent();
            // Set after InitializeComponent so it replaces any Language given in XAML; formatted
            // bindings then use the current culture.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name);
        }

        #endregion Constructors
    }
}
