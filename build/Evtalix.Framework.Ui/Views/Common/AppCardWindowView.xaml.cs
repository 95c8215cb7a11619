/*
 * Code-behind for a custom window that loads its XAML and formats content in the current culture.
 */
using System.Windows;
using System.Windows.Controls;
using Evtalix.Framework.Ui.Controls;
using Evtalix.Framework.Ui.ViewModels.Common;
using Caliburn.Micro;
using NLog;
using System.Globalization;
using System.Windows.Markup;

namespace Evtalix.Framework.Ui.Views.Common
{
    public partial class AppCardWindowView : Controls.Window
    {
        public AppCardWindowView()
        {
            InitializeComponent();
            // Without this, WPF bindings format numbers and dates as en-US regardless of the
            // user's culture.
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name);
        }
    }
}
