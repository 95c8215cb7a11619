using Caliburn.Micro;
using System.Globalization;
using System.Windows.Markup;
using Evtalix.Framework.Ui.Controls;

namespace Evtalix.Framework.Ui.Views.Common
{
    /// <summary>Interaction logic for AboutView.xaml</summary>
    public partial class AboutView : Window
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="AboutView"/> class.</summary>
        public AboutView()
        {
            InitializeComponent();
            // Without this, bound dates and numbers use WPF's default en-US formatting instead of
            // the user's culture.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name);
        }

        #endregion Constructors
    }
}
