/*
 * Window whose constructor loads its markup-defined layout through InitializeComponent.
 */
namespace Evtalix.EasyProjects.Ui.Views {
    
    
    public partial class LogView {
        
        public LogView() {
            InitializeComponent();
        }
    }
}
