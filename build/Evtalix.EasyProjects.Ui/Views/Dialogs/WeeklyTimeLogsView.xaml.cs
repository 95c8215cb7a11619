/*
 * Loads the dialog's XAML and makes its bindings format values in the user's current culture.
 */
namespace Evtalix.EasyProjects.Ui.Views.Dialogs
{
    using System.Globalization;
    using System.Windows.Markup;

    public partial class WeeklyTimeLogsView
    {
        public WeeklyTimeLogsView()
        {
            this.InitializeComponent();

            // Without this, WPF formats bound dates and numbers as en-US whatever
            // CultureInfo.CurrentCulture is.
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name);
        }
    }
}
