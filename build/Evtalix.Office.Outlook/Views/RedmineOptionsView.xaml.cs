/*
 * WPF user control code-behind whose constructor just builds the content declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evtalix.Office.Outlook.Views
{
    public partial class RedmineOptionsView : UserControl
    {
        public RedmineOptionsView()
        {
            InitializeComponent();
        }
    }
}
