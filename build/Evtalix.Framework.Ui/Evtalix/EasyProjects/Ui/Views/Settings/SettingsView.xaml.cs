using Caliburn.Micro;
using System.Globalization;
using System.Windows.Markup;
using Evtalix.Framework.Ui.Controls;

namespace Evtalix.EasyProjects.Ui.Views.Settings
{
    /// <summary>Interaction logic for SettingsView.xaml</summary>
    public partial class SettingsView : Window
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="SettingsView"/> class.</summary>
        public SettingsView()
        {
            InitializeComponent();
            // WPF formats bound dates and numbers in en-US by default; this makes them follow the
            // user's current culture.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name);
        }

        #endregion Constructors
    }
}
