// Stand-in for Hardcodet.Wpf.TaskbarNotification: TaskbarIcon, the notification-area icon element, shown here as a plain element.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// A plain stand-in for the tray icon: it draws no icon in the notification area. It keeps its
    /// TrayPopup as a logical child, so the popup's content is named and gets the data context of
    /// the window that holds the icon. Dispose lets go of the popup.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public static readonly DependencyProperty TrayPopupProperty = DependencyProperty.Register(
            "TrayPopup", typeof(UIElement), typeof(TaskbarIcon), new PropertyMetadata(null, OnTrayPopupChanged));

        public UIElement TrayPopup
        {
            get => (UIElement)GetValue(TrayPopupProperty);
            set => SetValue(TrayPopupProperty, value);
        }

        protected override IEnumerator LogicalChildren =>
            (TrayPopup == null ? Enumerable.Empty<object>() : new object[] { TrayPopup }).GetEnumerator();

        public void Dispose()
        {
            ClearValue(TrayPopupProperty);
        }

        private static void OnTrayPopupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var icon = (TaskbarIcon)d;
            if (e.OldValue != null) icon.RemoveLogicalChild(e.OldValue);
            if (e.NewValue != null) icon.AddLogicalChild(e.NewValue);
        }
    }
}
