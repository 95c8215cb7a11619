using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.Dialogs
{
    /// <summary>
    /// The dialog that picks teams, whose users are then added.
    /// </summary>
    public partial class SelectTeamView : UserControl
    {
        public SelectTeamView()
        {
            InitializeComponent();
        }
    }
}
