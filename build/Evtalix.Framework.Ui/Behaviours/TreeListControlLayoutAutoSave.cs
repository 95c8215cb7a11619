/*
 * Attached property that, when set to true on a DevExpress TreeListControl, restores the control's
 * saved layout each time it loads and saves it each time it unloads. Layouts are XML files in
 * per-user, per-assembly isolated storage, under a folder named after the assembly version, with a
 * file name built from the control's name and its data context's type. Load and save errors are
 * logged at debug level and swallowed, so a bad layout file does not break the view.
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
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public static readonly DependencyProperty LayoutAutoSaveProperty
            = DependencyProperty.RegisterAttached(
                "LayoutAutoSave",
                typeof(bool),
                typeof(TreeListControlLayoutAutoSave),
                new UIPropertyMetadata(false, OnLayoutAutoSaveChanged));

        public static bool GetLayoutAutoSave(TreeListControl gridControl)
        {
            return (bool) gridControl.GetValue(LayoutAutoSaveProperty);
        }

        public static void SetLayoutAutoSave(TreeListControl gridControl, bool value)
        {
            gridControl.SetValue(LayoutAutoSaveProperty, value);
        }

        /// <summary>
        /// Fires only when the value changes, so setting true twice does not attach the handlers
        /// twice; turning it off detaches them but leaves the store layout mode set.
        /// </summary>
        private static void OnLayoutAutoSaveChanged(
            DependencyObject depObj,
            DependencyPropertyChangedEventArgs e)
        {
            var gridControl = depObj as TreeListControl;

            if (gridControl == null)
            {
                return;
            }

            if (!(e.NewValue is bool))
            {
                return;
            }

            if ((bool) e.NewValue)
            {
                // Asks the DevExpress serializer to include all layout properties in saved
                // layouts.
                DXSerializer.SetStoreLayoutMode(depObj, StoreLayoutMode.All);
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
            var gridControl = sender as TreeListControl;

            // Handlers are attached only to TreeListControl instances, and this throw sits outside
            // the try, so it is not swallowed.
            if (gridControl == null)
            {
                throw new ArgumentException("sender");
            }

            try
            {
                RestoreLayout(gridControl);
            }
            catch (Exception ex)
            {
                _logger.Debug(ex, ex.Message);
            }
        }

        private static void GridControlUnLoaded(object sender, RoutedEventArgs e)
        {
            var gridControl = sender as TreeListControl;

            if (gridControl == null)
            {
                throw new ArgumentException("sender");
            }

            try
            {
                SaveGridLayout(gridControl);
            }
            catch (Exception ex)
            {
                _logger.Debug(ex, ex.Message);
            }
        }

        private static void SaveGridLayout(TreeListControl treeListControl)
        {
            // FileMode.Create overwrites any earlier layout with the same file name, so the last
            // unload wins.
            using (var store = IsolatedStorageFile
                .GetStore(
                IsolatedStorageScope.Assembly | IsolatedStorageScope.User, null, null))
            using (var layoutFileStream = new IsolatedStorageFileStream(
                Path.Combine(GetRootDirectoy(store), GetLayoutFilePath(treeListControl)),
                FileMode.Create,
                store))
            {
                treeListControl.SaveLayoutToStream(layoutFileStream);
            }
        }

        private static void RestoreLayout(TreeListControl treeListControl)
        {
            // Dont restore the layout when alt or shift are pressed
            if (Keyboard.IsKeyDown(Key.LeftAlt)
                || Keyboard.IsKeyDown(Key.RightAlt)
                || Keyboard.IsKeyDown(Key.LeftShift)
                || Keyboard.IsKeyDown(Key.RightShift))
            {
                return;
            }

            using (var store = IsolatedStorageFile
                .GetStore(
                IsolatedStorageScope.Assembly | IsolatedStorageScope.User, null, null))
            {
                var filePath = Path.Combine(GetRootDirectoy(store), GetLayoutFilePath(treeListControl));

                // With no saved file, the control keeps its XAML layout.
                if (!store.FileExists(filePath))
                {
                    return;
                }

                using (var layoutFileStream = new IsolatedStorageFileStream(
                    filePath,
                    FileMode.Open,
                    store))
                {
                    treeListControl.RestoreLayoutFromStream(layoutFileStream);
                }

                // Forces a layout pass so the restored settings are measured and arranged at once.
                treeListControl.UpdateLayout();
            }
        }

        /// <summary>
        /// Two controls that share a name and data context type share one file; a control named
        /// tasks with a TaskListViewModel data context maps to tasksTaskListViewModelLayout.xml.
        /// </summary>
        private static string GetLayoutFilePath(TreeListControl treeListControl)
        {
            return treeListControl.Name
                   + (treeListControl.DataContext != null
                       ? treeListControl.DataContext.GetType().Name
                       : "Empty")
                   + "Layout.xml";
        }

        /// <summary>
        /// Creates the version folder on first use by either save or restore; because the folder is
        /// named after the executing assembly's version, a new version starts with no saved
        /// layouts.
        /// </summary>
        private static string GetRootDirectoy(IsolatedStorageFile store)
        {
            var directoryName = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            if (!store.DirectoryExists(directoryName))
            {
                store.CreateDirectory(directoryName);
            }

            return directoryName;
        }
    }
}
