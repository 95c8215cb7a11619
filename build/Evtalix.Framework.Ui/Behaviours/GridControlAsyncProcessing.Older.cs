/*
 * Defines an attached boolean property that, when true on a grid, holds back the grid's data
 * refreshes while its view model reports being busy. Turning the property on hooks
 * DataContextChanged. Each new DataContext that implements Helpers.IViewModelBase gets a
 * ReactiveUI subscription to BusyWatcher.IsBusy. That subscription calls BeginDataUpdate when
 * IsBusy becomes true and EndDataUpdate when it becomes false, both on the grid's dispatcher
 * thread, and lives until the grid's Unloaded event. Failures inside the DataContext handler are
 * logged at error level and rethrown.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Grid;
using NLog;
using ReactiveUI;

namespace Evtalix.Framework.Ui.Behaviours {
    public class GridControlAsyncProcessing {
        /// <summary>
        /// Defaults to false, and the change callback runs only when the value actually changes, so
        /// setting true twice attaches the DataContext handler once.
        /// </summary>
        public static readonly DependencyProperty AsyncProcessingProperty =
            DependencyProperty.RegisterAttached("AsyncProcessing", typeof (bool), typeof (GridControlAsyncProcessing),
                new UIPropertyMetadata(false, OnAsyncProcessingChanged));

        public static bool GetAsyncProcessing(GridControl gridControl) {
            if (gridControl == null) {
                throw new ArgumentNullException("gridControl", "[NullGuard] gridControl is null.");
            }
            return (bool)gridControl.GetValue(AsyncProcessingProperty);
        }

        public static void SetAsyncProcessing(GridControl gridControl, bool value) {
            if (gridControl == null) {
                throw new ArgumentNullException("gridControl", "[NullGuard] gridControl is null.");
            }
            gridControl.SetValue(AsyncProcessingProperty, value);
        }

#pragma warning disable SA1202 // Elements must be ordered by access
        private static readonly Logger AnotarLogger = LogManager.GetLogger("Evtalix.Framework.Ui.Behaviours.GridControlAsyncProcessing");
#pragma warning restore SA1202 // Elements must be ordered by access

        private static void OnAsyncProcessingChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
        {
            var element = depObj as GridControl;
            if ( element == null )
            {
                return;
            }

            if ( !(e.NewValue is bool) )
            {
                return;
            }

            // Turning the property off only detaches the DataContext handler; subscriptions
            // already made stay active until their grid unloads.
            if ( (bool) e.NewValue )
            {
                element.DataContextChanged += ItemOnDataContextChanged;
            }
            else
            {
                element.DataContextChanged -= ItemOnDataContextChanged;
            }
        }

        private static void ItemOnDataContextChanged( object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs )
        {
            try
            {
                var gridControl = sender as GridControl;
                if ( gridControl == null )
                {
                    throw new ArgumentException( "sender" );
                }

                // A cleared DataContext, or one that does not implement Helpers.IViewModelBase,
                // leaves the grid without a busy subscription.
                if ( gridControl.DataContext == null )
                {
                    return;
                }

                var vm = gridControl.DataContext as Helpers.IViewModelBase;
                if ( vm == null )
                {
                    return;
                }

                // ObservableForProperty follows the whole BusyWatcher.IsBusy chain and by default
                // skips the current value, so only later changes reach the grid; dep.GetValue()
                // reads the new IsBusy value.
                var subscribe = vm.ObservableForProperty( viewModel => viewModel.BusyWatcher.IsBusy ).Subscribe(dep =>
                {
                    var thred = gridControl.Dispatcher.Thread.Name; 
                    if (dep.GetValue())
                    {
                        // Invoke runs the call synchronously on the grid's own UI thread, because
                        // the busy flag may change on another thread.
                        gridControl.Dispatcher.Invoke(gridControl.BeginDataUpdate);
                    }
                    else
                    {
                        gridControl.Dispatcher.Invoke(gridControl.EndDataUpdate);
                    }
                });

                // Disposing on Unloaded stops further Begin and End calls once the grid leaves the
                // visual tree.
                gridControl.Unloaded += delegate
                {
                    if ( subscribe != null )
                    {
                        subscribe.Dispose();
                    }
                };
            }
            catch ( Exception ex )
            {
                var message = string.Format(
                  "Exception occurred in 'Void ItemOnDataContextChanged(Object, DependencyPropertyChangedEventArgs)'.  "
                  + "sender '{0}' dependencyPropertyChangedEventArgs '{1}'", sender, dependencyPropertyChangedEventArgs);

                if ( AnotarLogger.IsErrorEnabled )
                {
                    AnotarLogger.ErrorException( message, ex );
                }

                throw;
            }
        }

    }
}
