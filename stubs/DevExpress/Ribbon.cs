// Stand-in for DevExpress WPF ribbon: a tab control of pages whose groups show the bar items they link to, a status
// bar of linked items, and merging of a child ribbon's pages or status bar items into a main one.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Ribbon
{
    public enum RibbonStyle { Office2010 }

    [ContentProperty(nameof(Categories))]
    public class RibbonControl : TabControl
    {
        private readonly Dictionary<RibbonControl, List<RibbonPage>> _merged = new Dictionary<RibbonControl, List<RibbonPage>>();

        public ObservableCollection<RibbonPageCategoryBase> Categories { get; } = new ObservableCollection<RibbonPageCategoryBase>();

        /// <summary>Kept for the callers; the tabs are drawn in the plain WPF style, with no application button.</summary>
        public RibbonStyle RibbonStyle { get; set; }

        public bool ShowApplicationButton { get; set; } = true;

        public RibbonPage SelectedPage
        {
            get => SelectedItem as RibbonPage;
            set => SelectedItem = value;
        }

        /// <summary>Shows the child's pages among this ribbon's, in MergeOrder, until UnMerge.</summary>
        public void Merge(RibbonControl child)
        {
            // Nothing is merged when this ribbon has no category. The child's pages are added to
            // the first category as tabs of their own. Unlike DevExpress merging, a child page is
            // not combined with a page of the same caption.
            if (Categories.Count == 0 || _merged.ContainsKey(child)) return;
            var pages = child.Categories.SelectMany(c => c.ActualPages).ToList();
            child.Items.Clear();
            _merged[child] = pages;
            Categories[0].Merged.AddRange(pages);
            ShowPages();
        }

        public void UnMerge(RibbonControl child)
        {
            if (!_merged.TryGetValue(child, out var pages)) return;
            _merged.Remove(child);
            Categories[0].Merged.RemoveAll(pages.Contains);
            ShowPages();
            child.ShowPages();
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            ShowPages();
        }

        private void ShowPages()
        {
            var selected = SelectedItem;
            Items.Clear();
            foreach (var page in Categories.SelectMany(c => c.ActualPages).OrderBy(p => p.MergeOrder)) Items.Add(page);
            SelectedItem = Items.Contains(selected) ? selected : Items.Cast<object>().FirstOrDefault();
        }
    }

    [ContentProperty(nameof(Pages))]
    public abstract class RibbonPageCategoryBase
    {
        internal readonly List<RibbonPage> Merged = new List<RibbonPage>();

        public ObservableCollection<RibbonPage> Pages { get; } = new ObservableCollection<RibbonPage>();

        /// <summary>The category's own pages and those merged into it.</summary>
        public IEnumerable<RibbonPage> ActualPages => Pages.Concat(Merged);
    }

    public class RibbonDefaultPageCategory : RibbonPageCategoryBase { }

    [ContentProperty(nameof(Groups))]
    public class RibbonPage : TabItem
    {
        public RibbonPage()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            Content = panel;
            // Only added groups reach the panel. A group removed or replaced in Groups stays on
            // the page, whereas a DevExpress page shows just the groups its collection holds.
            Groups.CollectionChanged += (s, e) =>
            {
                foreach (UIElement group in e.NewItems ?? new object[0]) panel.Children.Add(group);
            };
        }

        public ObservableCollection<RibbonPageGroup> Groups { get; } = new ObservableCollection<RibbonPageGroup>();

        public string Caption
        {
            get => Header as string;
            set => Header = value;
        }

        public int MergeOrder { get; set; }
    }

    [ContentProperty(nameof(ItemLinks))]
    public class RibbonPageGroup : ToolBar
    {
        public RibbonPageGroup() => Loaded += (s, e) => BarManager.Fill(this, ItemLinks, Items);

        public ObservableCollection<BarItemLink> ItemLinks { get; } = new ObservableCollection<BarItemLink>();

        public string Caption
        {
            get => Header as string;
            set => Header = value;
        }
    }

    public class RibbonStatusBarControl : StatusBar
    {
        private readonly Dictionary<RibbonStatusBarControl, List<object>> _merged = new Dictionary<RibbonStatusBarControl, List<object>>();

        public RibbonStatusBarControl()
        {
            Loaded += (s, e) =>
            {
                BarManager.Fill(this, LeftItemLinks, Items);
                var right = new List<object>();
                BarManager.Fill(this, RightItemLinks, right);
                foreach (var item in right)
                {
                    var box = new StatusBarItem { Content = item };
                    DockPanel.SetDock(box, Dock.Right);
                    Items.Add(box);
                }
            };
        }

        public ObservableCollection<BarItemLink> LeftItemLinks { get; } = new ObservableCollection<BarItemLink>();

        public ObservableCollection<BarItemLink> RightItemLinks { get; } = new ObservableCollection<BarItemLink>();

        /// <summary>Moves the child's items into this status bar until UnMerge gives them back.</summary>
        public void Merge(RibbonStatusBarControl child)
        {
            if (_merged.ContainsKey(child)) return;
            var items = child.Items.Cast<object>().ToList();
            child.Items.Clear();
            _merged[child] = items;
            items.ForEach(i => Items.Add(i));
        }

        public void UnMerge(RibbonStatusBarControl child)
        {
            if (!_merged.TryGetValue(child, out var items)) return;
            _merged.Remove(child);
            items.ForEach(i => Items.Remove(i));
            items.ForEach(i => child.Items.Add(i));
        }
    }
}

namespace DevExpress.Xpf.Ribbon.Customization
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
        }
    }
}
