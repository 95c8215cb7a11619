/*
 * Keeps the Outlook application wrapper, which only construction can set.
 */
namespace Evtalix.Office.Outlook.Ui
{
    public partial class UiHooks
    {
        private readonly OlApplicationWrapper _olApp;
    }
}
