/*
 * A button that exports the rows of a bound DevExpress grid to a file the user chooses, then opens
 * that file. OnApplyTemplate hooks up a Hyperlink named PART_SaveAsLink. Its click shows a Windows
 * Forms save dialog and picks the export method from the chosen file's extension. It then hands
 * the written file to Process.Start. Failures are logged to NLog and rethrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Xpf.Grid;
using NLog;

namespace Evtalix.Framework.Ui.Controls
{
    /// <summary>
    /// Document's Grid Buttons.
    /// </summary>
    public class GridControlSaveAsButton : Button
    {
        /// <summary>
        /// The default is null, so an export fails in the getter below until a grid is set. The
        /// failure comes only after the dialog closes with OK.
        /// </summary>
        public static readonly DependencyProperty GridControlProperty =
            DependencyProperty.Register("GridControl", typeof(DevExpress.Xpf.Grid.GridControl), typeof(GridControlSaveAsButton),
                new PropertyMetadata(null));

        public GridControl GridControl
        {
            // Bindings and SetValue bypass this wrapper, so a null value is caught on read rather
            // than on write.
            get
            {
                var gridControl = (DevExpress.Xpf.Grid.GridControl) GetValue(GridControlProperty);
                if (gridControl == null)
                {
                    throw new InvalidOperationException("[NullGuard] Return value of property 'DevExpress.Xpf.Grid.GridControl Evtalix.Framework.Ui.Controls.GridControlSaveAsButton::GridControl()' is null.");
                }
                return gridControl;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'DevExpress.Xpf.Grid.GridControl Evtalix.Framework.Ui.Controls.GridControlSaveAsButton::GridControl()' to null.");
                }
                SetValue(GridControlProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            // If the template has no Hyperlink with this name, clicking does nothing because no
            // handler is attached.
            var link = GetTemplateChild("PART_SaveAsLink");
            if (null != link)
            {
                if (link is Hyperlink)
                {
                    Hyperlink hyperlink = (link as Hyperlink);
                    hyperlink.Click += SaveAsButtonClick;
                }
            }
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Need log on the NLog when an exception occurs.
        /// This add a NLog tracing line.
        /// </summary>
        private static Logger AnotarLogger = LogManager.GetLogger("Evtalix.Framework.Ui.Controls.GridControlSaveAsButton");

        /// <summary>
        /// https://www.devexpress.com/Support/Center/Question/Details/Q253201
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void SaveAsButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            try
            {
                // The using block disposes the dialog even when an export throws.
                using (System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog())
                {
                    // Each filter entry pairs a label with a pattern. The extension of the final
                    // file name, not the selected entry, decides which export runs.
                    saveFileDialog.Filter = "Excel 2003 (.xls)|*.xls|Excel 2010 (.xlsx)|*.xlsx |CSV (.csv)|*.csv |RichText (.rtf)|*.rtf |PDF (.pdf)|*.pdf |HTML (.html)|*.html";
                    if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string strFilename = saveFileDialog.FileName;
                        // FileInfo.Extension includes the leading dot. Lower-casing it lets a name
                        // such as report.XLSX still match the ".xlsx" case.
                        string strExtension = new FileInfo(strFilename).Extension.ToLowerInvariant();
                        // Any view of the grid exports, a table or a tree list.
                        var tableView = GridControl.View;
                        switch (strExtension)
                        {
                            case ".csv":
                                tableView.ExportToCsv(strFilename);
                                break;
                            case ".xls":
                                tableView.ExportToXls(strFilename);
                                break;
                            case ".xlsx":
                                tableView.ExportToXlsx(strFilename);
                                break;
                            case ".rtf":
                                tableView.ExportToRtf(strFilename);
                                break;
                            case ".pdf":
                                tableView.ExportToPdf(strFilename);
                                break;
                            case ".html":
                                tableView.ExportToHtml(strFilename);
                                break;
                            case ".mht":
                                tableView.ExportToMht(strFilename);
                                break;
                            // Any other extension, for example .txt, returns without writing or
                            // opening a file.
                            default:
                                return;
                        }
                        // Process.Start with a file path opens the exported file in the program
                        // the shell associates with its extension. This runs only after one of the
                        // export cases succeeds.
                        Process.Start(strFilename);
                    }
                }
            }
            catch (Exception ex)
            {
                // The message records the sender and event arguments. It is written only if the
                // Error level is enabled, and the exception is then rethrown unchanged.
                string errorLogMessage = (string.Format("Exception occurred in 'Void SaveAsButtonClick(Object, RoutedEventArgs)'.  " + "sender '{0}' routedEventArgs '{1}'", sender, routedEventArgs));
                if (AnotarLogger.IsErrorEnabled)
                {
                    AnotarLogger.ErrorException(errorLogMessage, ex);
                }
                throw;
            }
        }
    }
}
