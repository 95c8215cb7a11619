/*
 * Code-behind whose constructor only loads the view's layout defined in XAML.
 */
using System.Windows.Controls;
using Evtalix.TimeTracker.Ui.ViewModels;

namespace Evtalix.TimeTracker.Ui.Views
{
    public partial class InvoiceView
    {
        public InvoiceView()
        {
            InitializeComponent();
        }
    }
}
