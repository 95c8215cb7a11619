namespace Evtalix.Office.Outlook.Ui
{
    public partial class CustomPane
    {
        /// <summary>
        /// The running Outlook, whose task panes the pane is added to.
        /// </summary>
        private readonly OlApplicationWrapper _applicationWrapper;
    }
}
