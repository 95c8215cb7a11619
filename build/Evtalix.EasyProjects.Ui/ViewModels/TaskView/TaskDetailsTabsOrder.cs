/*
 * Task detail tabs numbered mostly in tens, leaving gaps so new values can fit between existing
 * ones.
 */
namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public enum TaskDetailsTabsOrder
    {
        /// <summary>
        /// Lowest value, so it sorts before every other tab.
        /// </summary>
        History             = 7,
        Description         = 10,
        Members             = 20,
        AdditionalFields    = 30,
        CustomFields        = 35,
        Messages            = 40,
        Attachments         = 50,
        TimeLogs            = 60,
        Checklists          = 70,
    }
}
