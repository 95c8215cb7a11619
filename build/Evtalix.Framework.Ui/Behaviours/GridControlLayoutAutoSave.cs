/*
 * Saves a grid's layout when it unloads and restores it when it loads, once the attached
 * LayoutAutoSave flag is true. Layouts are stored as XML in per-user, per-assembly isolated
 * storage, inside a folder named after this assembly's version. The file name combines the grid or
 * GridControlName value, the view name, and the DataContext type name. Any save or restore error
 * is logged at debug level and swallowed.
 */
using System;
using System.Diagnostics;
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
        private readonly static Logger _logger = LogManager.GetCurrentClassLogger();

        public static readonly DependencyProperty LayoutAutoSaveProperty =
            DependencyProperty.RegisterAttached("LayoutAutoSave", typeof (bool), typeof (GridControlLayoutAutoSave),
                new UIPropertyMetadata(false, OnLayoutAutoSaveChanged));

        public static void SetGridControlName(DependencyObject element, string value)
        {
            element.SetValue(GridControlNameProperty, value);
        }

        public static string GetGridControlName(DependencyObject element)
        {
            return (string) element.GetValue(GridControlNameProperty);
        }

        /// <summary>
        /// Optional name used in the layout file key. When it is null or empty, the grid's own Name
        /// is used instead.
        /// </summary>
        public static readonly DependencyProperty GridControlNameProperty =
          DependencyProperty.RegisterAttached("GridControlName", typeof(string), typeof(GridControlLayoutAutoSave), new PropertyMetadata(null));


        public static bool GetLayoutAutoSave(GridControl gridControl)
        {
            return (bool) gridControl.GetValue(LayoutAutoSaveProperty);
        }

        public static void SetLayoutAutoSave(GridControl gridControl, bool value)
        {
            gridControl.SetValue(LayoutAutoSaveProperty, value);
        }

        private static void OnLayoutAutoSaveChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var gridControl = depObj as GridControl;
            if (gridControl == null)
            {
                return;
            }

            // While a debugger is attached, changes to the flag are ignored entirely, so no
            // handlers are wired and layouts are neither saved nor restored in that session.
            if (Debugger.IsAttached)
            {
                return;
            }

            if (!(e.NewValue is bool)) return;

            if ((bool) e.NewValue == true)
            {
                gridControl.Loaded += GridControlLoaded;
                gridControl.Unloaded += GridControlUnLoaded;
            }
            else
            {
                gridControl.Loaded -= GridControlLoaded;
                gridControl.Unloaded -= GridControlUnLoaded;
            }
        }

        private static void GridControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var gridControl = sender as GridControl;
                if (!(sender is GridControl))
                    throw new ArgumentException("sender");

                // Store mode All is set before restoring so the restore works with the full
                // serialized layout.
                DXSerializer.SetStoreLayoutMode(d: gridControl, value: StoreLayoutMode.All);

                RestoreGridLayout(gridControl);
            }
            catch (Exception exception)
            {
                _logger.Debug(exception, exception.Message);
            }
        }

        private static void GridControlUnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var gridControl = sender as GridControl;
                if (!(sender is GridControl))
                    throw new ArgumentException("sender");

                SaveGridLayout(gridControl);
            }
            catch (Exception exception)
            {
                _logger.Debug(exception, exception.Message);
            }
        }

        private static void SaveGridLayout(GridControl gridControl)
        {
            // FileMode.Create replaces any earlier file under the same key.
            using (var store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly,
                null, null))
            {
                using (var stream = new IsolatedStorageFileStream(Path.Combine(GetRootDirectoy(store), GetLayoutFilePath(gridControl)),
                    FileMode.Create, store))
                {
                    gridControl.SaveLayoutToStream(stream);
                }
            }
        }

        private static void RestoreGridLayout(GridControl gridControl)
        {
            // Holding Alt or Shift while the grid loads skips the restore and shows the default
            // layout. The next unload still saves, overwriting the stored file.
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt) ||
                Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                return;
            }

            using (var store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly,
                null, null))
            {
                var filePath = Path.Combine(GetRootDirectoy(store), GetLayoutFilePath(gridControl));

                // The first load under a given key finds no file and keeps the designed layout.
                if (!store.FileExists(filePath)) return;
                using (var stream = new IsolatedStorageFileStream(filePath, FileMode.Open, store))
                {
                    gridControl.RestoreLayoutFromStream(stream);
                }

                // Forces an immediate layout pass so the restored settings are applied at once.
                gridControl.UpdateLayout();
            }
        }

        /// <summary>
        /// Example: with GridControlName unset, Name "Orders", view "TableView1" and a
        /// CustomerViewModel context, the result is "OrdersTableView1CustomerViewModelLayout.xml".
        /// A null view adds "" and a null context adds "Empty". Grids producing the same string
        /// share one file.
        /// </summary>
        private static string GetLayoutFilePath(GridControl gridControl)
        {
            var name = GetGridControlName(gridControl);

            if (string.IsNullOrEmpty(name))
            {
                name = gridControl.Name;
            }

            var path = name + (gridControl.View != null ? gridControl.View.Name : "")
                            + (gridControl.DataContext != null
                                ? gridControl.DataContext.GetType().Name
                                : "Empty") + "Layout.xml";
            return path;
        }

        private static string GetRootDirectoy(IsolatedStorageFile store)
        {
            var versionNumber = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            if (!store.DirectoryExists(versionNumber))
            {
                store.CreateDirectory(versionNumber);
            }

            return versionNumber;
        }
    }
}
