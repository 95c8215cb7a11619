/*
 * Attached properties that merge a child RibbonControl into a main ribbon set on an ancestor.
 * MainRibbon and MergeWithMainRibbon both inherit down the element tree. When MergeWithMainRibbon
 * becomes true on a RibbonControl, a private listen property is bound to that control's inherited
 * MainRibbon. Every change of the bound value unmerges the control from the old main ribbon and
 * merges it into the new one once the control is loaded.
 */
namespace Evtalix.Framework.Ui.Helpers
{
    #region using directives

    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    using DevExpress.Xpf.Ribbon;

    #endregion

    public static class RibbonMergeHelper
    {
        #region Static Fields

        /// <summary>
        /// Inherits lets a single setting on a window or container reach every nested ribbon below
        /// it.
        /// </summary>
        public static readonly DependencyProperty MainRibbonProperty =
            DependencyProperty.RegisterAttached(
                "MainRibbon",
                typeof(RibbonControl),
                typeof(RibbonMergeHelper),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Because this also inherits, the change callback fires for plain elements too. The
        /// callback ignores any element that is not a RibbonControl.
        /// </summary>
        public static readonly DependencyProperty MergeWithMainRibbonProperty =
            DependencyProperty.RegisterAttached(
                "MergeWithMainRibbon",
                typeof(Boolean),
                typeof(RibbonMergeHelper),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.Inherits,
                    OnMergeWithMainRibbonChanged));

        /// <summary>
        /// Private bridge: it receives change callbacks whenever the inherited MainRibbon value
        /// seen by a ribbon changes.
        /// </summary>
        private static readonly DependencyProperty MainRibbonListenProperty =
            DependencyProperty.RegisterAttached(
                "MainRibbonListen",
                typeof(RibbonControl),
                typeof(RibbonMergeHelper),
                new PropertyMetadata(null, OnMainRibbonListenChanged));

        #endregion

        #region Public Methods and Operators

        public static RibbonControl GetMainRibbon(FrameworkElement d)
        {
            return (RibbonControl)d.GetValue(MainRibbonProperty);
        }

        public static void SetMainRibbon(FrameworkElement d, RibbonControl r)
        {
            d.SetValue(MainRibbonProperty, r);
        }

        public static Boolean GetMergeWithMainRibbon(FrameworkElement d)
        {
            return (Boolean)d.GetValue(MergeWithMainRibbonProperty);
        }

        public static void SetMergeWithMainRibbon(FrameworkElement d, Boolean v)
        {
            d.SetValue(MergeWithMainRibbonProperty, v);
        }

        #endregion

        #region Methods

        private static RibbonControl GetMainRibbonListen(FrameworkElement d)
        {
            return (RibbonControl)d.GetValue(MainRibbonListenProperty);
        }

        private static void SetMainRibbonListen(FrameworkElement d, RibbonControl r)
        {
            d.SetValue(MainRibbonListenProperty, r);
        }

        private static void OnMergeWithMainRibbonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = d as RibbonControl;
            if (ribbon == null)
            {
                return;
            }

            var v = (Boolean)e.NewValue;
            if (v)
            {
                // The path "(0)" names the attached property passed as the PropertyPath parameter,
                // so the binding reads this ribbon's own inherited MainRibbon.
                ribbon.SetBinding(
                    MainRibbonListenProperty,
                    new Binding { Source = ribbon, Path = new PropertyPath("(0)", MainRibbonProperty), Mode = BindingMode.OneWay });
            }
            else
            {
                // Clearing the listen property raises its change callback with a null new value,
                // which unmerges the ribbon from the old main ribbon.
                ribbon.ClearValue(MainRibbonListenProperty);
            }
        }

        private static void OnMainRibbonListenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = (RibbonControl)d;
            var oldMainRibbon = (RibbonControl)e.OldValue;
            var mainRibbon = (RibbonControl)e.NewValue;

            // Removed first so that repeated changes never leave two Loaded handlers attached.
            ribbon.Loaded -= OnRibbonLoaded;
            if (oldMainRibbon != null)
            {
                oldMainRibbon.UnMerge(ribbon);
                // Expects the old main ribbon to have at least one category. For example, if that
                // category's pages have MergeOrder 2, 0 and 5, the page with 0 becomes selected.
                // With no pages, SelectedPage becomes null.
                oldMainRibbon.SelectedPage =
                    oldMainRibbon.Categories[0].ActualPages.OrderBy(p => p.MergeOrder).FirstOrDefault();
            }
            if (mainRibbon != null)
            {
                ribbon.Loaded += OnRibbonLoaded;
                if (ribbon.IsLoaded)
                {
                    // A ribbon that is already loaded will not raise Loaded again, so the merge
                    // runs at once.
                    OnRibbonLoaded(ribbon, null);
                }
            }
        }

        private static void OnRibbonLoaded(object sender, RoutedEventArgs e)
        {
            var ribbon = (RibbonControl)sender;
            // Detaching the handler makes the merge run once per assignment, even if Loaded fires
            // again later.
            ribbon.Loaded -= OnRibbonLoaded;
            var mainRibbon = GetMainRibbonListen(ribbon);
            mainRibbon.Merge(ribbon);
        }

        #endregion
    }
}
