/*
 * Turns a grid's data refresh on and off in step with the busy state of its view model. Setting
 * the attached AsyncProcessing flag to true starts listening for DataContext changes on the grid.
 * When the context is an IViewModelBase, a subscription to its BusyWatcher calls BeginDataUpdate
 * when the view model becomes busy and EndDataUpdate when it becomes idle. The subscription is
 * disposed when the grid unloads and rebuilt on the next load if the same view model is still
 * bound.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Evtalix.Framework.Ui.Helpers;
using DevExpress.Xpf.Grid;

namespace Evtalix.Framework.Ui.Behaviours
{
    public class GridControlAsyncProcessing
    {
        /// <summary>
        /// Defaults to false, and every change goes through OnAsyncProcessingChanged.
        /// </summary>
        public static readonly DependencyProperty AsyncProcessingProperty =
            DependencyProperty.RegisterAttached("AsyncProcessing", typeof (bool), typeof (GridControlAsyncProcessing),
                new UIPropertyMetadata(false, OnAsyncProcessingChanged));
        
        public static bool GetAsyncProcessing(GridControl gridControl)
        {
            return (bool)gridControl.GetValue(AsyncProcessingProperty);
        }
        
        public static void SetAsyncProcessing(GridControl gridControl, bool value)
        {
            gridControl.SetValue(AsyncProcessingProperty, value);
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so repeated sets of true attach the
        /// handler once. Non-grid targets and non-bool values are ignored.
        /// </summary>
        private static void OnAsyncProcessingChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var gridControl = depObj as GridControl;
            if (gridControl == null) return;

            if (!(e.NewValue is bool)) return;

            if ((bool)e.NewValue == true)
            {
                gridControl.DataContextChanged += ItemOnDataContextChanged;
            }
            else
            {
                gridControl.DataContextChanged -= ItemOnDataContextChanged;
            }
        }

        /// <summary>
        /// Sender must be a GridControl or this throws. A null or non-IViewModelBase context ends
        /// quietly with no subscription.
        /// </summary>
        private static void ItemOnDataContextChanged(object sender,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var gridControl = sender as GridControl;

            if (gridControl == null)
                throw new ArgumentException("sender");

            if (gridControl.DataContext == null) return;

            var viewModel = gridControl.DataContext as IViewModelBase;
            if (viewModel == null) return;

            // Each IsBusy change reads the current IsBusy value. Dispatcher.Invoke runs
            // BeginDataUpdate or EndDataUpdate synchronously on the grid's own thread, so a change
            // raised from another thread still touches the grid safely and blocks until the call
            // completes.
            var subscribe = viewModel.BusyWatcher.IfChanged(x => x.IsBusy).Do(() =>
            {
                var name = gridControl.Dispatcher.Thread.Name;

                if (viewModel.BusyWatcher.IsBusy)
                {
                    gridControl.Dispatcher.Invoke((Action) gridControl.BeginDataUpdate, DispatcherPriority.Normal);
                }
                else
                {
                    gridControl.Dispatcher.Invoke((Action) gridControl.EndDataUpdate, DispatcherPriority.Normal);
                }
                
            });
            
            // The busy subscription lasts until the grid unloads and is made again when it loads.
            RoutedEventHandler unloaded = null;
            // Removes itself first, so each subscription is torn down exactly once per unload.
            unloaded = (c,d) =>
            {
                gridControl.Unloaded -= unloaded;
                if (subscribe != null)
                {
                    subscribe.Dispose();
                }
                RoutedEventHandler loaded = null;
                // One-shot as well. The reference check keeps a view model that is no longer the
                // grid's context from being resubscribed. The original event args are passed
                // through, but the handler never reads them.
                loaded = (l, m) =>
                {
                    gridControl.Loaded -= loaded;
                    if (ReferenceEquals(gridControl.DataContext, viewModel))
                        ItemOnDataContextChanged(gridControl, dependencyPropertyChangedEventArgs);
                };
                gridControl.Loaded += loaded;
            };
            gridControl.Unloaded += unloaded;
        }
    }
}
