/*
 * Button that exports a bound grid to a file the user picks and then opens that file. The grid
 * comes from the GridControl dependency property. Clicking the PART_SaveAsLink hyperlink from the
 * template runs the export. A save-file service resolved from the Caliburn.Micro IoC container
 * asks for the path, the file's extension selects the matching export method on the grid's view,
 * and Process.Start opens the result.
 */
namespace Evtalix.Framework.Ui.Controls
{
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    using Caliburn.Micro;
    using Caliburn.Micro.Extras;

    using DevExpress.Xpf.Grid;

    using Hyperlink = System.Windows.Documents.Hyperlink;

    public class GridControlSaveAsButton : Button
    {
        public GridControl GridControl
        {
            get { return (GridControl)this.GetValue(GridControlProperty); }
            set { this.SetValue(GridControlProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            // Only a Hyperlink part is wired, so without one the button never exports.
            DependencyObject printLink = this.GetTemplateChild("PART_SaveAsLink");
            if (printLink is Hyperlink hyperlink)
            {
                hyperlink.Click += this.SaveAsButtonClick;
            }

            base.OnApplyTemplate();
        }

        private void SaveAsButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // The service is looked up on every click. Its Filter holds description|pattern pairs
            // separated by bars, one pair per format.
            var saveSrv = IoC.Get<ISaveFileSerivce>();
            saveSrv.Filter = "Excel 2003 (.xls)|*.xls|" +
                             "Excel 2010 (.xlsx)|*.xlsx |" +
                             "CSV (.csv)|*.csv |" +
                             "RichText (.rtf)|*.rtf |" +
                             "PDF (.pdf)|*.pdf |" +
                             "HTML (.html)|*.html";
            // A false result from DetermineFile ends the click with nothing written.
            if (saveSrv.DetermineFile())
            {
                var fileName = saveSrv.SafeFileName;

                // Extension keeps the leading dot and is lowered, so "Report.XLSX" yields
                // ".xlsx" and matches the lower-case cases below.
                var extension = new FileInfo(fileName).Extension.ToLowerInvariant();
                // For example, a name ending in .pdf goes to ExportToPdf. Any extension outside
                // these cases returns before anything is written or opened.
                switch (extension)
                {
                    case ".csv":
                        this.GridControl.View.ExportToCsv(fileName);
                        break;
                    case ".xls":
                        this.GridControl.View.ExportToXls(fileName);
                        break;
                    case ".xlsx":
                        this.GridControl.View.ExportToXlsx(fileName);
                        break;
                    case ".rtf":
                        this.GridControl.View.ExportToRtf(fileName);
                        break;
                    case ".pdf":
                        this.GridControl.View.ExportToPdf(fileName);
                        break;
                    case ".html":
                        this.GridControl.View.ExportToHtml(fileName);
                        break;
                    case ".mht":
                        this.GridControl.View.ExportToMht(fileName);
                        break;
                    default:
                        return;

                }

                // Reached only after an export call has returned, so the file opened is the one
                // just written.
                Process.Start(fileName);
            }
        }

        public static readonly DependencyProperty GridControlProperty = DependencyProperty.Register(
            "GridControl",
            typeof(GridControl),
            typeof(GridControlSaveAsButton),
            new PropertyMetadata(null));
    }
}
