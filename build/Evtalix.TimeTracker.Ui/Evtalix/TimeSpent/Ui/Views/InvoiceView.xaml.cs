/*
 * Code-behind for the invoice window; it only loads the XAML-defined layout through
 * InitializeComponent and adds no logic of its own.
 */
using Evtalix.Framework.Ui.Controls;
using Evtalix.TimeSpent.Ui.ViewModels;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Printing;

namespace Evtalix.TimeSpent.Ui.Views
{
    /// <summary>
    /// Interaction logic for InvoiceView.xaml
    /// </summary>
    public partial class InvoiceView : Window
    {
        public InvoiceView()
        {
            InitializeComponent();
        }
    }
}
