namespace Evtalix.Framework.Ui.Controls
{
    /// <summary>
    /// The window the framework's views derive from (their XAML root is controls:Window), and the
    /// window a grid's print preview is shown in.
    /// </summary>
    public class Window : System.Windows.Window
    {
    }
}
