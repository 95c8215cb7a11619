using System.Linq;
using System.Windows;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui.Controls
{
    /// <summary>
    /// The window manager FrameworkUiXamlModule registers for the whole UI.
    /// </summary>
    public class CustomWindowManager : WindowManager
    {
    }

    public static class WindowManagerExtensions
    {
        /// <summary>
        /// Brings the window already showing the view model to the front (restoring it when
        /// minimized); with no such window, shows the view model in a new one.
        /// </summary>
        public static void FocusOrShowWindow(this IWindowManager windowManager, object viewModel)
        {
            var window = Application.Current?.Windows.OfType<System.Windows.Window>().FirstOrDefault(x => x.DataContext == viewModel);
            if (window == null)
            {
                windowManager.ShowWindow(viewModel);
                return;
            }

            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Activate();
        }
    }
}
