/*
 * The status bar version of the ribbon merge helper. An inherited MainRibbonStatusBar names the
 * target bar. An inherited MergeWithMainRibbonStatusBar flag, when true on a
 * RibbonStatusBarControl, binds a private listen property to that inherited target. Each change of
 * the listen property unmerges the bar from the previous target and merges it into the new one
 * after the bar has loaded. Unlike the ribbon helper, it does not change any selection on the old
 * target.
 */
namespace Evtalix.Framework.Ui.Helpers
{
    #region using directives

    using System;
    using System.Windows;
    using System.Windows.Data;

    using DevExpress.Xpf.Ribbon;

    #endregion

    public static class RibbonStatusBarMergeHelper
    {
        #region Static Fields

        /// <summary>
        /// Inherited, so setting it once on an ancestor gives every nested status bar the same
        /// merge target.
        /// </summary>
        public static readonly DependencyProperty MainRibbonStatusBarProperty =
            DependencyProperty.RegisterAttached(
                "MainRibbonStatusBar",
                typeof(RibbonStatusBarControl),
                typeof(RibbonStatusBarMergeHelper),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Also inherited, which means the callback runs for non-status-bar elements too; those
        /// return early.
        /// </summary>
        public static readonly DependencyProperty MergeWithMainRibbonStatusBarProperty =
            DependencyProperty.RegisterAttached(
                "MergeWithMainRibbonStatusBar",
                typeof(Boolean),
                typeof(RibbonStatusBarMergeHelper),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.Inherits,
                    OnMergeWithMainRibbonStatusBarChanged));

        /// <summary>
        /// Private property that sees every change of the inherited target, including a change to
        /// null.
        /// </summary>
        private static readonly DependencyProperty MainRibbonStatusBarListenProperty =
            DependencyProperty.RegisterAttached(
                "MainRibbonStatusBarListen",
                typeof(RibbonStatusBarControl),
                typeof(RibbonStatusBarMergeHelper),
                new PropertyMetadata(null, OnMainRibbonStatusBarListenChanged));

        #endregion

        #region Public Methods and Operators

        public static RibbonStatusBarControl GetMainRibbonStatusBar(FrameworkElement d)
        {
            return (RibbonStatusBarControl)d.GetValue(MainRibbonStatusBarProperty);
        }

        public static void SetMainRibbonStatusBar(FrameworkElement d, RibbonStatusBarControl r)
        {
            d.SetValue(MainRibbonStatusBarProperty, r);
        }

        public static Boolean GetMergeWithMainRibbonStatusBar(FrameworkElement d)
        {
            return (Boolean)d.GetValue(MergeWithMainRibbonStatusBarProperty);
        }

        public static void SetMergeWithMainRibbonStatusBar(FrameworkElement d, Boolean v)
        {
            d.SetValue(MergeWithMainRibbonStatusBarProperty, v);
        }

        #endregion

        #region Methods

        private static RibbonStatusBarControl GetMainRibbonStatusBarListen(FrameworkElement d)
        {
            return (RibbonStatusBarControl)d.GetValue(MainRibbonStatusBarListenProperty);
        }

        private static void SetMainRibbonStatusBarListen(FrameworkElement d, RibbonStatusBarControl r)
        {
            d.SetValue(MainRibbonStatusBarListenProperty, r);
        }

        private static void OnMergeWithMainRibbonStatusBarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = d as RibbonStatusBarControl;
            if (ribbon == null)
            {
                return;
            }

            var v = (Boolean)e.NewValue;
            if (v)
            {
                // The path "(0)" stands for MainRibbonStatusBarProperty, the PropertyPath
                // parameter, so the bar binds to its own inherited value with OneWay updates.
                ribbon.SetBinding(
                    MainRibbonStatusBarListenProperty,
                    new Binding { Source = ribbon, Path = new PropertyPath("(0)", MainRibbonStatusBarProperty), Mode = BindingMode.OneWay });
            }
            else
            {
                // Clearing raises the listen callback with a null new value. That unmerges the bar
                // and merges it nowhere.
                ribbon.ClearValue(MainRibbonStatusBarListenProperty);
            }
        }

        private static void OnMainRibbonStatusBarListenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = (RibbonStatusBarControl)d;
            var oldMainRibbon = (RibbonStatusBarControl)e.OldValue;
            var mainRibbon = (RibbonStatusBarControl)e.NewValue;

            // Detached before any reattach, so switching targets several times before load still
            // leaves one handler.
            ribbon.Loaded -= OnRibbonStatusBarLoaded;
            if (oldMainRibbon != null)
            {
                // The bar leaves the old target even when no new target is set.
                oldMainRibbon.UnMerge(ribbon);
            }
            if (mainRibbon != null)
            {
                ribbon.Loaded += OnRibbonStatusBarLoaded;
                if (ribbon.IsLoaded)
                {
                    // Loaded has already fired for a bar that is loaded, so the merge must be
                    // started here.
                    OnRibbonStatusBarLoaded(ribbon, null);
                }
            }
        }

        private static void OnRibbonStatusBarLoaded(object sender, RoutedEventArgs e)
        {
            var ribbon = (RibbonStatusBarControl)sender;
            // One-shot handler: the merge into the current listen target happens once for each
            // target assignment.
            ribbon.Loaded -= OnRibbonStatusBarLoaded;
            var mainRibbon = GetMainRibbonStatusBarListen(ribbon);
            mainRibbon.Merge(ribbon);
        }

        #endregion
    }
}
