/*
 * Code-behind for the toolbar view; it only loads its XAML content.
 */
#region Usings

using System.Windows.Controls;

#endregion

namespace Evtalix.TimeSpent.Ui.Views
{
    public partial class ToolbarView
    {
        public ToolbarView()
        {
            InitializeComponent();
        }
    }
}
