using Caliburn.Micro;
using System.Globalization;
using System.Windows.Markup;
using Evtalix.Framework.Ui.Controls;

namespace Evtalix.Framework.Ui.Views.Common
{
    /// <summary>Interaction logic for ReportABugView.xaml</summary>
    public partial class ReportABugView : Window
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="ReportABugView"/> class.</summary>
        public ReportABugView()
        {
            InitializeComponent();
            // Makes bound values such as dates or numbers format with the user's culture instead
            // of WPF's en-US default.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name);
        }

        #endregion Constructors
    }
}
