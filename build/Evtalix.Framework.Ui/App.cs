/*
 * WPF application class whose startup only runs the base Application behavior.
 */
using System.Windows;

namespace Evtalix.Framework.Ui
{
    public class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
        }
    }
}
