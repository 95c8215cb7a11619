using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.Dialogs
{
    /// <summary>
    /// The dialog that picks users (to add as project members).
    /// </summary>
    public partial class SelectUserView : UserControl
    {
        public SelectUserView()
        {
            InitializeComponent();
        }
    }
}
