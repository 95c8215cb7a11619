/*
 * Design-time subclass that fills LogEntries with three sample lines so the view shows content in
 * the designer.
 */
using System.Collections.ObjectModel;

namespace Evtalix.Framework.Ui.ViewModels.Common
{
    public class OutputViewDesignerModel : OutputViewModel
    {
        public OutputViewDesignerModel()
        {
            LogEntries = new ObservableCollection<string> { "Warning", "Error", "Message" };
        }
    }
}
