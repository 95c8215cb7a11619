/*
 * Logs each notice, then builds and shows a plain topmost window for it inside the callback given
 * to DoInBackgroundApplicationDispatcher, along with the method's name. Each window gets its own
 * DispatcherTimer, which closes it after Duration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NLog;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// A short notice for the user: a title and a message.
    /// </summary>
    public class Notification
    {
        public string Title { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// Shows notices in a small window at the bottom right of the screen that closes itself after
    /// a few seconds.
    /// </summary>
    public class NotifyService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(5);

        public void Notify(Notification notification)
        {
            _logger.Debug("Notify: {0} {1}", notification.Title, notification.Message);
            _logger.DoInBackgroundApplicationDispatcher(() =>
            {
                var window = new System.Windows.Window
                {
                    Title = notification.Title,
                    Content = new TextBlock { Text = notification.Message, Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap },
                    SizeToContent = SizeToContent.WidthAndHeight,
                    MaxWidth = 360,
                    Topmost = true,
                    ShowActivated = false,
                    ShowInTaskbar = false,
                    ResizeMode = ResizeMode.NoResize
                };
                // Position is set on Loaded because ActualWidth and ActualHeight are only known
                // after layout; for example, a work area ending at 1920×1040 and a 300×80 window
                // give Left 1612 and Top 952.
                window.Loaded += (s, e) =>
                {
                    window.Left = SystemParameters.WorkArea.Right - window.ActualWidth - 8;
                    window.Top = SystemParameters.WorkArea.Bottom - window.ActualHeight - 8;
                };
                // Duration is read when the notice is shown, so changing it affects only later
                // notices.
                var timer = new DispatcherTimer { Interval = Duration };
                timer.Tick += (s, e) =>
                {
                    // Stopping first makes the timer fire only once.
                    timer.Stop();
                    window.Close();
                };
                window.Show();
                timer.Start();
            }, nameof(Notify));
        }
    }
}
