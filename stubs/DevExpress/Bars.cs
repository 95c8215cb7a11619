// Stand-in for DevExpress WPF bars: a BarManager docks its bars as WPF toolbars, and bars, ribbon groups, the status
// bar and popup menus show the manager's items they link to by name. Items are plain WPF buttons, toggles and boxes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.RichEdit;

namespace DevExpress.Xpf.Bars
{
    /// <summary>Where a bar docks; the values follow <see cref="Dock"/>.</summary>
    public enum BarContainerType { Left, Top, Right, Bottom }

    public class BarDockInfo
    {
        public BarContainerType ContainerType { get; set; } = BarContainerType.Top;
    }

    public class BarManager : DockPanel
    {
        public ObservableCollection<Bar> Bars { get; } = new ObservableCollection<Bar>();

        public ObservableCollection<FrameworkElement> Items { get; } = new ObservableCollection<FrameworkElement>();

        /// <summary>Whether the bars dock around the content; without it they are not shown.</summary>
        public bool CreateStandardLayout { get; set; } = true;

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (!CreateStandardLayout) return;
            foreach (var side in Bars.GroupBy(b => b.DockInfo?.ContainerType ?? BarContainerType.Top))
            {
                var vertical = side.Key == BarContainerType.Left || side.Key == BarContainerType.Right;
                var tray = new ToolBarTray { Orientation = vertical ? Orientation.Vertical : Orientation.Horizontal };
                SetDock(tray, (Dock)side.Key);
                foreach (var bar in side)
                {
                    Fill(this, bar.ItemLinks, bar.Items);
                    tray.ToolBars.Add(bar);
                }
                Children.Insert(0, tray);
            }
        }

        /// <summary>Adds to target the items the links name, from the nearest BarManager above host.</summary>
        internal static void Fill(DependencyObject host, IEnumerable<BarItemLink> links, IList target)
        {
            BarManager manager = null;
            for (var d = host; d != null && manager == null; d = LogicalTreeHelper.GetParent(d) ?? (d is Visual ? VisualTreeHelper.GetParent(d) : null))
                manager = d as BarManager;
            foreach (var link in links)
            {
                link.Item = link.Item ?? manager?.Items.FirstOrDefault(i => i.Name == link.BarItemName);
                if (link.Item != null && link.Item.Parent == null) target.Add(link.Item);
            }
        }
    }

    public class Bar : ToolBar
    {
        public string Caption { get; set; }

        public BarDockInfo DockInfo { get; set; }

        public ObservableCollection<BarItemLink> ItemLinks { get; } = new ObservableCollection<BarItemLink>();
    }

    /// <summary>A toolbar of its own items; it offers no customization.</summary>
    public class ToolBarControl : ToolBar
    {
        public bool AllowCustomizationMenu { get; set; }

        public bool AllowQuickCustomization { get; set; }
    }

    public class ItemClickEventArgs : EventArgs { }

    public class BarButtonItem : Button
    {
        public event EventHandler<ItemClickEventArgs> ItemClick;

        protected override void OnClick()
        {
            base.OnClick();
            ItemClick?.Invoke(this, new ItemClickEventArgs());
            if (Parent is ContextMenu menu) menu.IsOpen = false;
        }
    }

    public class BarCheckItem : ToggleButton { }

    public class BarStaticItem : Label { }

    public class BarSubItem : Button { }

    /// <summary>Runs its command; without one, a click opens the popup, which also opens on right click.</summary>
    public class BarSplitButtonItem : Button
    {
        public PopupMenu PopupControl
        {
            get => ContextMenu as PopupMenu;
            set => ContextMenu = value;
        }

        protected override void OnClick()
        {
            if (Command == null && PopupControl != null)
            {
                PopupControl.PlacementTarget = this;
                PopupControl.IsOpen = true;
            }
            base.OnClick();
        }
    }

    /// <summary>Content is the caption; the editor its settings make is shown after it, bound to EditValue.</summary>
    public class BarEditItem : ContentControl
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(BarEditItem),
            new PropertyMetadata(null, (d, e) => ((BarEditItem)d).OnEditValueChanged(e.NewValue)));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(BarEditItem));

        public object EditValue
        {
            get => GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        public double EditWidth { get; set; } = double.NaN;

        public BaseEditSettings EditSettings { get; set; }

        /// <summary>A rich edit command applies each new value to the CommandParameter editor.</summary>
        public ICommand Command { get; set; }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            var editor = EditSettings?.CreateEditor(this);
            if (editor == null) return;
            editor.Width = EditWidth;
            Content = new DockPanel { Children = { new Label { Content = Content }, editor } };
        }

        private void OnEditValueChanged(object value) => (Command as RichEditUICommand)?.Execute(value, CommandParameter as IInputElement);
    }

    public class BarItemLink
    {
        public string BarItemName { get; set; }

        public FrameworkElement Item { get; set; }
    }

    public class BarButtonItemLink : BarItemLink { }

    public class BarCheckItemLink : BarItemLink { }

    public class BarEditItemLink : BarItemLink { }

    public class BarSplitButtonItemLink : BarItemLink { }

    public class BarStaticItemLink : BarItemLink { }

    public class BarSubItemLink : BarItemLink { }

    [ContentProperty(nameof(ItemLinks))]
    public class PopupMenu : ContextMenu
    {
        public ObservableCollection<BarItemLink> ItemLinks { get; } = new ObservableCollection<BarItemLink>();

        protected override void OnOpened(RoutedEventArgs e)
        {
            BarManager.Fill(PlacementTarget, ItemLinks, Items);
            base.OnOpened(e);
        }
    }
}

namespace DevExpress.Xpf.Office.UI
{
    public class BarSplitButtonColorEditItem : DevExpress.Xpf.Bars.BarSplitButtonItem { }
}
