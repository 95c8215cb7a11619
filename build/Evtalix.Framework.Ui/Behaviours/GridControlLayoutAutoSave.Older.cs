/*
 * Defines an attached boolean property that makes a grid remember its layout for each user across
 * runs. When the property is true, the grid's Loaded event restores a layout file from
 * user-and-assembly isolated storage, and its Unloaded event writes the current layout back,
 * replacing the file. Files sit in a folder named after the executing assembly's version. Their
 * names are built from the grid name, view name and DataContext type name, so a new version or a
 * different view model type starts from the default layout. The save and restore helpers log
 * failures at error level and rethrow; the event handlers catch everything and log it at debug
 * level only.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Grid;
using NLog;

namespace Evtalix.Framework.Ui.Behaviours
{
    public class GridControlLayoutAutoSave
    {
#pragma warning disable SA1202 // Elements must be ordered by access
        /// <summary>
        /// Defaults to false, and only effective changes reach OnLayoutAutoSaveChanged, so true
        /// adds the Loaded and Unloaded handlers once and false removes them.
        /// </summary>
        public static readonly DependencyProperty LayoutAutoSaveProperty = DependencyProperty.RegisterAttached("LayoutAutoSave", typeof(bool), typeof(GridControlLayoutAutoSave), new UIPropertyMetadata(false, OnLayoutAutoSaveChanged));
        private static readonly Logger AnotarLogger = LogManager.GetLogger("Evtalix.Framework.Ui.Behaviours.GridControlLayoutAutoSave");
        #pragma warning restore SA1202 // Elements must be ordered by access

        public static bool GetLayoutAutoSave(GridControl gridControl)
        {
            if (gridControl == null)
            {
                throw new ArgumentNullException("gridControl", "[NullGuard] gridControl is null.");
            }
            return (bool)gridControl.GetValue(LayoutAutoSaveProperty);
        }

        public static void SetLayoutAutoSave(GridControl gridControl, bool value)
        {
            if (gridControl == null)
            {
                throw new ArgumentNullException("gridControl", "[NullGuard] gridControl is null.");
            }
            gridControl.SetValue(LayoutAutoSaveProperty, value);
        }

        private static void OnLayoutAutoSaveChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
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

            if ( (bool)e.NewValue )
            {
                element.Loaded += GridControlLoaded;
                element.Unloaded += GridControlUnLoaded;
            }
            else
            {
                element.Loaded -= GridControlLoaded;
                element.Unloaded -= GridControlUnLoaded;
            }
        }

        private static void GridControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var gridControl = sender as GridControl;
                if ( gridControl == null )
                {
                    throw new ArgumentException( "sender" );
                }

                // The store mode is set before restoring so that it applies to this restore and to
                // the save on unload.
                DXSerializer.SetStoreLayoutMode( gridControl, StoreLayoutMode.All );
                RestoreGridLayout(gridControl);
            }
            catch (Exception ex)
            {
                // Errors land here, including the non-grid sender case and anything rethrown by
                // RestoreGridLayout, and are logged only at debug level, so a failed restore is
                // not rethrown into the Loaded event.
                var message = ex.Message;
                AnotarLogger.DebugException("Method: 'Void GridControlLoaded(Object, RoutedEventArgs)'. Line: ~72. " + message, ex);
            }
        }

        /// <summary>
        /// Saves on every Unloaded, even when the restore was skipped, so the stored file holds the
        /// layout from the last successful unload.
        /// </summary>
        private static void GridControlUnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var gridControl = sender as GridControl;
                if ( gridControl == null )
                {
                    throw new ArgumentException( "sender" );
                }

                SaveGridLayout(gridControl);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                AnotarLogger.DebugException("Method: 'Void GridControlUnLoaded(Object, RoutedEventArgs)'. Line: ~89. " + message, ex);
            }
        }

        private static void SaveGridLayout(GridControl gridControl)
        {
            try
            {
                // User | Assembly scope gives each user a separate store per assembly identity,
                // and the using block closes the store after each save.
                using (var store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
                {
                    var iPath = Path.Combine(GetRootDirectoy(store), GetLayoutFilePath(gridControl));
                    using (var stream = new IsolatedStorageFileStream(iPath, FileMode.Create, store))
                    {
                        gridControl.SaveLayoutToStream(stream);
                    }
                }
            }
            catch ( Exception ex )
            {
                var message = string.Format(
                  "Exception occurred in 'Void SaveGridLayout(GridControl)'.  "
                  + "gridControl '{0}'", gridControl);

                if ( AnotarLogger.IsErrorEnabled )
                {
                    AnotarLogger.ErrorException( message, ex );
                }

                throw;
            }
        }

        /// <summary>
        /// Holding either Alt or Shift while the grid loads skips the restore; the grid then shows
        /// its default layout, and the next unload saves that default over the stored file.
        /// </summary>
        private static void RestoreGridLayout(GridControl gridControl)
        {
            try
            {
                // не восстанавливать layout, если нажат любой Alt или Shift
                if (Keyboard.IsKeyDown(Key.LeftAlt) || 
                    Keyboard.IsKeyDown(Key.RightAlt) ||
                    Keyboard.IsKeyDown(Key.LeftShift) ||
                    Keyboard.IsKeyDown(Key.RightShift))
                {
                    return;
                }
                using (var store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
                {
                    var iPath = Path.Combine(GetRootDirectoy(store), GetLayoutFilePath(gridControl));

                    // A missing file, as on first run or after a version change, leaves the grid
                    // with its default layout.
                    if ( !store.FileExists( iPath ) )
                    {
                        return;
                    }

                    using ( var stream = new IsolatedStorageFileStream( iPath, FileMode.Open, store ) )
                    {
                        gridControl.RestoreLayoutFromStream( stream );
                    }

                    gridControl.UpdateLayout(); // чтоб точно применилось
                }
            }
            catch ( Exception ex )
            {
                var message = string.Format(
                  "Exception occurred in 'Void RestoreGridLayout(GridControl)'.  "
                  + "gridControl '{0}'", gridControl);

                if ( AnotarLogger.IsErrorEnabled )
                {
                    AnotarLogger.ErrorException( message, ex );
                }

                throw;
            }
        }

        /// <summary>
        /// Example: Name "ordersGrid", a View named "tableView" and a DataContext of type
        /// OrdersViewModel give "ordersGridtableViewOrdersViewModelLayout.xml". A null View adds
        /// nothing and a null DataContext adds "Empty". Grids that match on all three parts share
        /// one file.
        /// </summary>
        private static string GetLayoutFilePath(GridControl gridControl)
        {
            return gridControl.Name + (gridControl.View != null ? gridControl.View.Name : "") + (gridControl.DataContext != null ? gridControl.DataContext.GetType().Name : "Empty") + "Layout.xml";
        }

        /// <summary>
        /// Creates the version folder on first use so the stream can be opened inside it; save and
        /// restore both call this, so the folder exists before any file access.
        /// </summary>
        private static string GetRootDirectoy(IsolatedStorageFile store)
        {
            string path = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            if (!store.DirectoryExists(path))
            {
                store.CreateDirectory(path);
            }
            return path;
        }
    }
}
