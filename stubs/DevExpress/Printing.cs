// Stand-in for DevExpress WPF printing: preview models over a grid view or a report, and a preview control that
// shows their tables in a WPF FlowDocumentReader (paging, zoom, find and print are the reader's own).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports;

namespace DevExpress.Xpf.Printing
{
    public interface IPreviewModel { }

    /// <summary>Prints what a grid view shows: its visible columns and rows.</summary>
    public class PrintableControlLink : IDocumentSource
    {
        private readonly DataViewBase _view;
        private List<DocTable> _tables;
        private Action _created;

        public PrintableControlLink(DataViewBase view) => _view = view;

        List<DocTable> IDocumentSource.Tables => _tables;

        event Action IDocumentSource.Created { add => _created += value; remove => _created -= value; }

        public void CreateDocument(bool buildForInstantPreview)
        {
            _tables = new List<DocTable> { _view.DataControl.ToTable() };
            _created?.Invoke();
        }
    }

    public class LinkPreviewModel : IPreviewModel
    {
        public LinkPreviewModel(PrintableControlLink link) => Link = link;

        public PrintableControlLink Link { get; }
    }

    public class XtraReportPreviewModel : IPreviewModel
    {
        public XtraReportPreviewModel(IReport report) => Report = report;

        internal IReport Report { get; }

        /// <summary>Kept for the callers; the preview shows no document map and no save button.</summary>
        public bool IsDocumentMapVisible { get; set; } = true;

        public bool IsSaveButtonVisible { get; set; } = true;
    }

    /// <summary>Shows the model's document, and shows it again each time the document is created anew.</summary>
    public class DocumentPreview : FlowDocumentReader
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(nameof(Model), typeof(IPreviewModel),
            typeof(DocumentPreview), new PropertyMetadata(null, (d, e) => ((DocumentPreview)d).OnModelChanged((IPreviewModel)e.OldValue, (IPreviewModel)e.NewValue)));

        public IPreviewModel Model
        {
            get => (IPreviewModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        private static IDocumentSource SourceOf(IPreviewModel model)
            => model is LinkPreviewModel link ? link.Link : (model as XtraReportPreviewModel)?.Report as IDocumentSource;

        private void OnModelChanged(IPreviewModel oldModel, IPreviewModel newModel)
        {
            if (SourceOf(oldModel) is IDocumentSource oldSource) oldSource.Created -= Show;
            if (SourceOf(newModel) is IDocumentSource source) source.Created += Show;
            Show();
        }

        private void Show() => Dispatcher.Invoke(() =>
        {
            var tables = SourceOf(Model)?.Tables;
            Document = tables == null ? null : ToFlowDocument(tables);
        });

        /// <summary>
        /// Pages here come from the reader reflowing this document to fit its window, so they
        /// follow no paper size or margins, unlike the fixed report pages a DevExpress preview
        /// shows.
        /// </summary>
        private static FlowDocument ToFlowDocument(IEnumerable<DocTable> tables)
        {
            var document = new FlowDocument { FontFamily = new FontFamily("Segoe UI"), FontSize = 12 };
            foreach (var t in tables)
            {
                document.Blocks.Add(new Paragraph(new Bold(new Run(t.Title))));
                var rows = new TableRowGroup();
                foreach (var cells in t.AllRows)
                {
                    var row = new TableRow { FontWeight = rows.Rows.Count == 0 ? FontWeights.Bold : FontWeights.Normal };
                    foreach (var cell in cells)
                    {
                        row.Cells.Add(new TableCell(new Paragraph(new Run(cell)))
                            { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0.5), Padding = new Thickness(2) });
                    }
                    rows.Rows.Add(row);
                }
                document.Blocks.Add(new Table { CellSpacing = 0, RowGroups = { rows } });
            }
            return document;
        }
    }

    public class DocumentViewer : DocumentPreview { }
}
