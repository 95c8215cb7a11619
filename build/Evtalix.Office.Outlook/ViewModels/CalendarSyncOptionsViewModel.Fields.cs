namespace Evtalix.Office.Outlook.ViewModels
{
    public partial class CalendarSyncOptionsViewModel
    {
        /// <summary>
        /// The running Outlook, whose calendar folders the tab offers for sync.
        /// </summary>
        private readonly OlApplicationWrapper _olApplicationWrapper;
    }
}
