/*
 * Holds the class's wrapper of the running Outlook, with its windows and events.
 */
namespace Evtalix.Office.Outlook.Ui
{
    public partial class AutoActivateLicenseByMail
    {
        /// <summary>
        /// Readonly, so it is assigned once, at construction.
        /// </summary>
        private readonly OlApplicationWrapper _olApplicationWrapper;
    }
}
