namespace Evtalix.Office.Outlook.Ui
{
    public partial class CustomPanesManager
    {
        private readonly OlApplicationWrapper _applicationWrapper;

        /// <summary>
        /// The explorer window the manager is attached to (null once disposed).
        /// </summary>
        private ExplorerWrapper _explorer;
    }
}
