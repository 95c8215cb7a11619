/*
 * Gives TreeListControl the same per-user layout persistence as the grid behaviour: while the
 * attached property is true, Loaded restores a layout from user-and-assembly isolated storage and
 * Unloaded saves it back. Files go in a folder named after the executing assembly's version. They
 * are named from the control name and DataContext type name only, with no view name. The store
 * layout mode is set once, when the property turns true, rather than on each load. Save and
 * restore log failures at error level and rethrow, and the event handlers catch those failures and
 * log them at debug level.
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
    public class TreeListControlLayoutAutoSave
    {
#pragma warning disable SA1202 // Elements must be ordered by access
        /// <summary>
        /// Defaults to false; the callback fires only on effective changes, so the handlers are
        /// added once on true and removed on false.
        /// </summary>
        public static readonly DependencyProperty LayoutAutoSaveProperty = DependencyProperty.RegisterAttached("LayoutAutoSave", typeof(bool), typeof(TreeListControlLayoutAutoSave), new UIPropertyMetadata(false, OnLayoutAutoSaveChanged));
        private static readonly Logger AnotarLogger = LogManager.GetLogger("Evtalix.Framework.Ui.Behaviours.TreeListControlLayoutAutoSave");
        #pragma warning restore SA1202 // Elements must be ordered by access

        public static bool GetLayoutAutoSave(TreeListControl gridControl)
        {
            if (gridControl == null)
            {
                throw new ArgumentNullException("gridControl", "[NullGuard] gridControl is null.");
            }
            return (bool)gridControl.GetValue(LayoutAutoSaveProperty);
        }

        public static void SetLayoutAutoSave(TreeListControl gridControl, bool value)
        {
            if (gridControl == null)
            {
                throw new ArgumentNullException("gridControl", "[NullGuard] gridControl is null.");
            }
            gridControl.SetValue(LayoutAutoSaveProperty, value);
        }

        private static void OnLayoutAutoSaveChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var element = depObj as TreeListControl;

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
                // Set here rather than on Loaded, so it is in effect before the first restore; it
                // stays set even if the property is later turned off, since the false branch does
                // not reset it.
                DXSerializer.SetStoreLayoutMode(depObj, StoreLayoutMode.All);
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
            // The sender check sits outside the try, so a sender that is not a TreeListControl
            // throws out of the event handler instead of being logged.
            var treeListControl = sender as TreeListControl;
            if (treeListControl == null)
            {
                throw new ArgumentException("sender");
            }

            try
            {
                RestoreLayout(treeListControl);
            }
            catch (Exception ex)
            {
                // Restore failures are logged at debug level only and do not stop the control from
                // loading.
                var message = ex.Message;
                AnotarLogger.DebugException("Method: 'Void GridControlLoaded(Object, RoutedEventArgs)'. Line: ~72. " + message, ex);
            }
        }

        /// <summary>
        /// Saves on each Unloaded whether or not the restore ran, so skipping a restore with Alt or
        /// Shift later overwrites the stored layout.
        /// </summary>
        private static void GridControlUnLoaded(object sender, RoutedEventArgs e)
        {
            var treeListControl = sender as TreeListControl;
            if (treeListControl == null)
            {
                throw new ArgumentException("sender");
            }

            try
            {
                SaveGridLayout(treeListControl);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                AnotarLogger.DebugException("Method: 'Void GridControlUnLoaded(Object, RoutedEventArgs)'. Line: ~89. " + message, ex);
            }
        }

        private static void SaveGridLayout(TreeListControl treeListControl)
        {
            try
            {
                // User | Assembly scope keeps one store per user and assembly, and the store is
                // closed after each save.
                using (IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
                {
                    var iPath = Path.Combine(GetRootDirectoy(store), GetLayoutFilePath(treeListControl));
                    // FileMode.Create overwrites any earlier file with the same name.
                    using (var stream = new IsolatedStorageFileStream(iPath, FileMode.Create, store))
                    {
                        treeListControl.SaveLayoutToStream(stream);
                    }
                }
            }
            catch ( Exception ex )
            {
                var message = string.Format(
                  "Exception occurred in 'Void SaveGridLayout(TreeListControl)'.  "
                  + "treeListControl '{0}'", treeListControl);

                if ( AnotarLogger.IsErrorEnabled )
                {
                    AnotarLogger.ErrorException( message, ex );
                }

                throw;
            }
        }

        /// <summary>
        /// Returns early and leaves the default layout when Alt or Shift is held, or when no file
        /// exists yet, as on first run or after the assembly version changes.
        /// </summary>
        private static void RestoreLayout(TreeListControl treeListControl)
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
                    var iPath = Path.Combine(GetRootDirectoy(store), GetLayoutFilePath(treeListControl));

                    if ( !store.FileExists( iPath ) )
                    {
                        return;
                    }

                    using ( var stream = new IsolatedStorageFileStream( iPath, FileMode.Open, store ) )
                    {
                        treeListControl.RestoreLayoutFromStream( stream );
                    }

                    treeListControl.UpdateLayout(); // чтоб точно применилось
                }
            }
            catch ( Exception ex )
            {
                var message = string.Format(
                  "Exception occurred in 'Void RestoreLayout(TreeListControl)'.  "
                  + "treeListControl '{0}'", treeListControl);

                if ( AnotarLogger.IsErrorEnabled )
                {
                    AnotarLogger.ErrorException( message, ex );
                }

                throw;
            }
        }

        /// <summary>
        /// Example: Name "accountsTree" with a DataContext of type AccountsViewModel gives
        /// "accountsTreeAccountsViewModelLayout.xml", and a null DataContext gives
        /// "accountsTreeEmptyLayout.xml". Controls with the same name and DataContext type share
        /// one file.
        /// </summary>
        private static string GetLayoutFilePath(TreeListControl treeListControl)
        {
            return treeListControl.Name + (treeListControl.DataContext != null ? treeListControl.DataContext.GetType().Name : "Empty") + "Layout.xml";
        }

        /// <summary>
        /// Creates the version folder when it is absent so the file can be created or checked
        /// inside it.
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
