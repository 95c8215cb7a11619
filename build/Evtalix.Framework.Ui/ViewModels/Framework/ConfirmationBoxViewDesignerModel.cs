/*
 * Empty subclass of ConfirmationBoxViewModel that inherits its defaults and close actions
 * unchanged.
 */
namespace Evtalix.Framework.Ui.ViewModels.Framework
{
    public class ConfirmationBoxViewDesignerModel : ConfirmationBoxViewModel
    {
    }
}
