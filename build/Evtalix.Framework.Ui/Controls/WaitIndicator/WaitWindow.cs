/*
 * Lays out its content in code: a wrapping text block above an indeterminate progress bar, in a
 * frameless, fixed-size window that sizes itself to fit them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evtalix.Framework.Ui.Controls.WaitIndicator
{
    /// <summary>
    /// A small borderless window showing LoadingText while work runs; CloseSplashScreen closes it.
    /// </summary>
    public class WaitWindow : System.Windows.Window
    {
        private readonly TextBlock _text = new TextBlock { Margin = new Thickness(24), TextWrapping = TextWrapping.Wrap };

        public WaitWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            // _text is the same block that LoadingText reads and writes, so setting the property
            // changes the shown text at once.
            Content = new StackPanel { Children = { _text, new ProgressBar { IsIndeterminate = true, Height = 8, Margin = new Thickness(24, 0, 24, 24) } } };
        }

        public string LoadingText
        {
            get => _text.Text;
            set => _text.Text = value;
        }

        public void CloseSplashScreen()
        {
            Close();
        }
    }
}
