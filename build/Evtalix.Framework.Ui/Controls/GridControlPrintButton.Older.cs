/*
 * A button that opens a DevExpress print preview for the grid held in its GridControl property.
 * Its template must contain a Hyperlink named PART_PrintLink, and OnApplyTemplate wires that
 * link's Click event to the handler. The handler calls the preview method that matches the type of
 * the grid's view. Any failure is logged to NLog and then rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using NLog;

namespace Evtalix.Framework.Ui.Controls
{
    /// <summary>
    /// Document's Grid Buttons.
    /// </summary>
    public class GridControlPrintButton : Button
    {
        /// <summary>
        /// The default is null, so the getter below throws until a grid is assigned or bound.
        /// </summary>
        public static readonly DependencyProperty GridControlProperty =
            DependencyProperty.Register("GridControl", typeof(DevExpress.Xpf.Grid.GridControl), typeof(GridControlPrintButton),
                new PropertyMetadata(null));

        public GridControl GridControl
        {
            // XAML bindings and SetValue write the dependency property directly and skip these
            // null checks, so a missing grid shows up here, for example on the first click.
            get
            {
                var gridControl = (DevExpress.Xpf.Grid.GridControl) GetValue(GridControlProperty);
                if (gridControl == null)
                {
                    throw new InvalidOperationException("[NullGuard] Return value of property 'DevExpress.Xpf.Grid.GridControl Evtalix.Framework.Ui.Controls.GridControlPrintButton::GridControl()' is null.");
                }
                return gridControl;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'DevExpress.Xpf.Grid.GridControl Evtalix.Framework.Ui.Controls.GridControlPrintButton::GridControl()' to null.");
                }
                SetValue(GridControlProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            // If the template has no Hyperlink with this name, the Click handler is never attached
            // and the button does nothing.
            var link = GetTemplateChild("PART_PrintLink");
            if (link != null)
            {
                if (link is Hyperlink)
                {
                    Hyperlink hyperlink = (link as Hyperlink);
                    hyperlink.Click += PrintButtonClick;
                }
            }
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Need log on the NLog when an exception occurs.
        /// This add a NLog tracing line.
        /// </summary>
        private static Logger AnotarLogger = LogManager.GetLogger("Evtalix.Framework.Ui.Controls.GridControlPrintButton");
        
        /// <summary>
        /// http://www.devexpress.com/Support/Center/p/E5447.aspx
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void PrintButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            try
            {
                // The view is tested as a TableView and then as a TreeListView. A view of any
                // other type makes the click do nothing.
                TableView tableView = GridControl.View as TableView;
                if (tableView != null)
                {
                    tableView.ShowPrintPreview(this.GetRootParent());
                }
                TreeListView treeListView = GridControl.View as TreeListView;
                if (treeListView != null)
                {
                    treeListView.ShowPrintPreview(this.GetRootParent());
                }
            }
            catch (Exception ex)
            {
                // The message is logged only when the Error level is enabled. The bare throw then
                // rethrows the original exception with its stack trace, so callers still see the
                // failure.
                string errorLogMessage = (string.Format("Exception occurred in 'Void PrintButtonClick(Object, RoutedEventArgs)'.  " + "sender '{0}' routedEventArgs '{1}'", sender, routedEventArgs));
                if (AnotarLogger.IsErrorEnabled)
                {
                    AnotarLogger.ErrorException(errorLogMessage, ex);
                }
                throw;
            }
        }
    }
}
