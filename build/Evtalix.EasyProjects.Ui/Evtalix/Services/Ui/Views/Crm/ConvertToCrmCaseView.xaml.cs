using System.Windows.Controls;

namespace Evtalix.Services.Ui.Views.Crm
{
    /// <summary>
    /// The dialog that turns a mail into a CRM case: the case's fields, project, description and tabs.
    /// </summary>
    public partial class ConvertToCrmCaseView : UserControl
    {
        public ConvertToCrmCaseView()
        {
            InitializeComponent();
        }
    }
}
