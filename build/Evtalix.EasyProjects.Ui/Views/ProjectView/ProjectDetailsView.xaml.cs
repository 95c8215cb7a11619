using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Views.ProjectView
{
    /// <summary>
    /// The project details: name, dates, status, priority, parent, portfolio, customer, then the grids.
    /// </summary>
    public partial class ProjectDetailsView : UserControl
    {
        public ProjectDetailsView()
        {
            InitializeComponent();
        }
    }
}
