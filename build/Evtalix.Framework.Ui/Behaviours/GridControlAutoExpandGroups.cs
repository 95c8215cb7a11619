/*
 * Expands group rows automatically after the grid finishes grouping. The attached
 * AutoExpandGroupsAtLevel value defaults to -1, which leaves grouping untouched. Any value of zero
 * or more hooks EndGrouping, and each grouping pass then expands every visible group row whose
 * nesting level is at or below that value.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Grid;
using NLog;

namespace Evtalix.Framework.Ui.Behaviours
{
    public class GridControlAutoExpandGroups
    {
        private readonly static Logger _logger = LogManager.GetCurrentClassLogger();

        public static readonly DependencyProperty AutoExpandGroupsAtLevelProperty =
            DependencyProperty.RegisterAttached("AutoExpandGroupsAtLevel", typeof (int), typeof (GridControlAutoExpandGroups),
                new UIPropertyMetadata(-1, OnAutoExpandGroupsAtLevelChanged));

        public static int GetAutoExpandGroupsAtLevel(GridControl gridControl)
        {
            return (int) gridControl.GetValue(AutoExpandGroupsAtLevelProperty);
        }

        public static void SetAutoExpandGroupsAtLevel(GridControl gridControl, int value)
        {
            gridControl.SetValue(AutoExpandGroupsAtLevelProperty, value);
        }

        private static void OnAutoExpandGroupsAtLevelChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var gridControl = depObj as GridControl;
            if (gridControl == null)
                return;

            if (!(e.NewValue is int))
                return;

            // The handler is added only when the value crosses from negative to non-negative, and
            // removed only on the reverse crossing. A change such as 0 to 2 keeps the single
            // existing handler, which picks up the new level when it next runs.
            if ((int) e.NewValue >= 0 && (int)e.OldValue < 0)
            {
                gridControl.EndGrouping += GridControlEndGrouping;
            }
            else if ((int) e.NewValue < 0 && (int)e.OldValue >= 0)
            {
                gridControl.EndGrouping -= GridControlEndGrouping;
            }

        }

        /// <summary>
        /// Walks the visible rows by index and expands group rows whose level is no deeper than the
        /// setting. For example, level 0 expands only top-level groups, while level 1 also opens
        /// their direct subgroups. VisibleRowCount is re-read on every iteration.
        /// </summary>
        private static void GridControlEndGrouping(object sender, RoutedEventArgs e)
        {
            var gridControl = sender as GridControl;
            if (gridControl == null)
                throw new ArgumentException("sender");

            try
            {
                var autoExpandLevel = GetAutoExpandGroupsAtLevel(gridControl);

                for (var i = 0; i < gridControl.VisibleRowCount; i++)
                {
                    var handle = gridControl.GetRowHandleByVisibleIndex(i);
                    if (gridControl.IsGroupRowHandle(handle)
                        && gridControl.GetRowLevelByRowHandle(handle) <= autoExpandLevel)
                    {
                        gridControl.ExpandGroupRow(handle);
                    }
                }
            }
            catch (Exception e1)
            {
                // Errors are logged as warnings and not rethrown, so a failed expansion leaves the
                // grid grouped but collapsed.
                _logger.Warn(e1, "Exception while expanding grid groups.");
            }
        }
    }
}
