/*
 * WPF application class whose startup only runs the base behavior.
 */
using System.Windows;

namespace Evtalix.Office.Outlook
{
    public class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
        }
    }
}
