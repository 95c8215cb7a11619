using System.Windows.Controls;

namespace Evtalix.Office.Outlook.Views
{
    /// <summary>
    /// The customize settings tab: the task window's editor and tabs, and the language.
    /// </summary>
    public partial class CustomizeView : UserControl
    {
        public CustomizeView()
        {
            InitializeComponent();
        }
    }
}
