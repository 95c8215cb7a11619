/*
 * Holds the hook's wrapper of the running Outlook and its application events.
 */
namespace Evtalix.Office.Outlook.Ui
{
    public partial class ItemSendHook
    {
        /// <summary>
        /// Readonly, so it stays the same after construction.
        /// </summary>
        private readonly OlApplicationWrapper _olApp;
    }
}
