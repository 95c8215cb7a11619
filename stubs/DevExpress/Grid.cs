// Stand-in for DevExpress WPF grid: GridControl and TreeListControl show their rows in a WPF DataGrid, with columns
// added from the row type, a search box, layout saved to and restored from a stream, total summaries, print preview
// and export of the visible rows to files. Rows are not grouped and the tree list shows its rows flat.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Xpf.Printing;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Grid
{
    public enum AutoGenerateColumnsMode { None, AddNew }

    [Flags]
    public enum UseLightweightTemplates { None = 0 }

    public class GridColumnBase : FrameworkContentElement
    {
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register(nameof(FieldName), typeof(string), typeof(GridColumnBase));

        public string FieldName
        {
            get => (string)GetValue(FieldNameProperty);
            set => SetValue(FieldNameProperty, value);
        }
    }

    public class GridColumn : GridColumnBase { }

    /// <summary>A check box a row that shows and sets whether the row is selected.</summary>
    public class SelectAllColumn : GridColumn
    {
        public const string ColumnFieldName = "SelectAll";

        public SelectAllColumn() => FieldName = ColumnFieldName;
    }

    public class GridSummaryItem
    {
        public string FieldName { get; set; }
    }

    /// <summary>Data of the cell, summary and group templates a template selector is handed.</summary>
    public class GridCellData
    {
        public GridColumn Column { get; set; }
    }

    public class GridTotalSummaryData
    {
        public GridColumn Column { get; set; }
    }

    public class GridGroupSummaryColumnData
    {
        public GridColumn Column { get; set; }
    }

    public class GridGroupSummaryData
    {
        public GridSummaryItem SummaryItem { get; set; }
    }

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(GridColumn column) => Column = column;

        public GridColumn Column { get; }
    }

    public abstract class DataControlBase : ContentControl
    {
        internal readonly DataGrid Grid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false, IsReadOnly = true };
        private readonly TextBox _search = new TextBox { Visibility = Visibility.Collapsed };
        private AutoGenerateColumnsMode _autoGenerate;
        private DataViewBase _view;
        private int _updateLock;
        private bool _columnsChanged, _addingColumns;
        private XElement _layout;

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable),
            typeof(DataControlBase), new PropertyMetadata(null, (d, e) => ((DataControlBase)d).OnItemsSourceChanged(e.OldValue, e.NewValue)));

        protected DataControlBase()
        {
            Columns.CollectionChanged += (s, e) =>
            {
                foreach (var column in e.OldItems ?? new object[0]) RemoveLogicalChild(column);
                foreach (var column in e.NewItems ?? new object[0]) AddLogicalChild(column);
                _columnsChanged = true;
                if (!_addingColumns) OnDataChanged();
            };
            Grid.SelectionChanged += (s, e) =>
            {
                SetCurrentValue(SelectedItemProperty, Grid.SelectedItem);
                if (SelectedItems == null) return;
                SelectedItems.Clear();
                foreach (var row in Grid.SelectedItems) SelectedItems.Add(row);
            };
            Grid.CellEditEnding += (s, e) => (View as TableView)?.OnCellValueChanging(Columns.FirstOrDefault(c => c.FieldName == e.Column.SortMemberPath));
            _search.TextChanged += (s, e) =>
            {
                var text = _search.Text;
                Grid.Items.Filter = text.Length == 0 ? null : new Predicate<object>(row => Fields.Any(f =>
                    DocTable.Text(DocTable.Value(row, f)).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0));
                OnRowsChanged();
            };
            DockPanel.SetDock(_search, Dock.Top);
            Content = new DockPanel { Children = { _search, Grid } };
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(IList),
            typeof(DataControlBase));

        /// <summary>The selected rows: the bound list is refilled each time the selection changes.</summary>
        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object),
            typeof(DataControlBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>The focused row (the first selected one).</summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>AddNew adds a column for each property of the row type that no column shows yet.</summary>
        public AutoGenerateColumnsMode AutoGenerateColumns
        {
            get => _autoGenerate;
            set
            {
                _autoGenerate = value;
                OnDataChanged();
            }
        }

        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();

        public DataViewBase View
        {
            get => _view;
            set
            {
                if (_view != null) _view.DataControl = null;
                _view = value;
                if (_view != null) _view.DataControl = this;
                ApplyView();
                _columnsChanged = true;
                OnDataChanged();
            }
        }

        /// <summary>Holds back column generation, summaries and events until the matching EndDataUpdate.</summary>
        public void BeginDataUpdate() => _updateLock++;

        public void EndDataUpdate()
        {
            if (_updateLock > 0 && --_updateLock == 0) OnDataChanged();
        }

        /// <summary>Writes the column order, widths and sorting as XML.</summary>
        public void SaveLayoutToStream(Stream stream) => new XElement("Layout", Grid.Columns.Select(c => new XElement("Column",
            new XAttribute("FieldName", c.SortMemberPath), new XAttribute("Index", c.DisplayIndex),
            c.ActualWidth > 0 ? new XAttribute("Width", c.ActualWidth) : null,
            c.SortDirection == null ? null : new XAttribute("Sort", c.SortDirection)))).Save(stream);

        /// <summary>Reads a layout written by SaveLayoutToStream; columns added later get it too.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            _layout = XElement.Load(stream);
            ApplyLayout();
        }

        internal IEnumerable<string> Fields => Grid.Columns.Where(c => c.Visibility == Visibility.Visible && c.SortMemberPath != SelectAllColumn.ColumnFieldName)
            .OrderBy(c => c.DisplayIndex).Select(c => c.SortMemberPath);

        internal DocTable ToTable() => DocTable.Of(Name, Grid.Items, Fields.ToList());

        internal void ApplyView() => Grid.IsReadOnly = !(View is TableView table && table.AllowEditing);

        internal void ShowSearch(bool moveFocus)
        {
            _search.Visibility = Visibility.Visible;
            if (moveFocus) Dispatcher.BeginInvoke(new Action(() => _search.Focus()), DispatcherPriority.Input);
        }

        internal void BuildColumns()
        {
            Grid.Columns.Clear();
            foreach (var column in Columns)
            {
                DataGridColumn shown = column is SelectAllColumn
                    ? new DataGridCheckBoxColumn { Binding = new Binding(nameof(DataGridRow.IsSelected)) { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1) } }
                    : (DataGridColumn)new DataGridTextColumn { Header = column.FieldName, Binding = new Binding(column.FieldName) };
                shown.SortMemberPath = column.FieldName;
                Grid.Columns.Add(shown);
            }
            ApplyLayout();
        }

        /// <summary>Row set changed (data, filter or update end): summaries and events follow.</summary>
        internal virtual void OnRowsChanged() { }

        private void OnItemsSourceChanged(object oldSource, object newSource)
        {
            if (oldSource is INotifyCollectionChanged oldList) oldList.CollectionChanged -= OnCollectionChanged;
            if (newSource is INotifyCollectionChanged newList) newList.CollectionChanged += OnCollectionChanged;
            Grid.ItemsSource = (IEnumerable)newSource;
            OnDataChanged();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => OnDataChanged();

        private void OnDataChanged()
        {
            if (_updateLock > 0) return;
            if (AutoGenerateColumns == AutoGenerateColumnsMode.AddNew && ItemsSource != null)
            {
                var rowType = ItemsSource.Cast<object>().FirstOrDefault()?.GetType() ?? ItemsSource.GetType().GetInterfaces()
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
                _addingColumns = true;
                foreach (var property in rowType == null ? new PropertyDescriptor[0] : TypeDescriptor.GetProperties(rowType).Cast<PropertyDescriptor>())
                {
                    if (property.IsBrowsable && Columns.All(c => c.FieldName != property.Name)) Columns.Add(new GridColumn { FieldName = property.Name });
                }
                _addingColumns = false;
            }
            var rebuild = _columnsChanged;
            _columnsChanged = false;
            if (View != null) View.OnDataChanged(rebuild);
            else if (rebuild) BuildColumns();
            OnRowsChanged();
        }

        private void ApplyLayout()
        {
            if (_layout == null) return;
            Grid.Items.SortDescriptions.Clear();
            foreach (var saved in _layout.Elements("Column").OrderBy(e => (int)e.Attribute("Index")))
            {
                var column = Grid.Columns.FirstOrDefault(c => c.SortMemberPath == (string)saved.Attribute("FieldName"));
                if (column == null) continue;
                column.DisplayIndex = Math.Min((int)saved.Attribute("Index"), Grid.Columns.Count - 1);
                if (saved.Attribute("Width") != null) column.Width = new DataGridLength((double)saved.Attribute("Width"));
                if (Enum.TryParse((string)saved.Attribute("Sort"), out ListSortDirection direction))
                {
                    column.SortDirection = direction;
                    Grid.Items.SortDescriptions.Add(new SortDescription(column.SortMemberPath, direction));
                }
            }
        }
    }

    public class GridControl : DataControlBase
    {
        private const int InvalidRowHandle = int.MinValue;
        private readonly Dictionary<GridSummaryItem, object> _totals = new Dictionary<GridSummaryItem, object>();

        public ObservableCollection<GridSummaryItem> TotalSummary { get; } = new ObservableCollection<GridSummaryItem>();

        /// <summary>Raised each time the rows have been laid out anew (data, filter or update end).</summary>
        public event RoutedEventHandler EndGrouping;

        /// <summary>Raised around the computation of each total summary.</summary>
        public event EventHandler<CustomSummaryEventArgs> CustomSummary;

        public int VisibleRowCount => Grid.Items.Count;

        /// <summary>Row handles are the rows' indexes in the data source.</summary>
        public int GetRowHandleByVisibleIndex(int visibleIndex)
        {
            if (visibleIndex < 0 || visibleIndex >= VisibleRowCount) return InvalidRowHandle;
            var row = Grid.Items[visibleIndex];
            return ItemsSource is IList list ? list.IndexOf(row) : ItemsSource.Cast<object>().ToList().IndexOf(row);
        }

        /// <summary>This grid does not group rows, so no handle is a group row and every row is at level 0.</summary>
        public bool IsGroupRowHandle(int rowHandle) => false;

        public int GetRowLevelByRowHandle(int rowHandle) => 0;

        /// <summary>
        /// Does nothing here, since no row is a group row; DevExpress expands the given group row.
        /// </summary>
        public void ExpandGroupRow(int rowHandle) { }

        /// <summary>A total summary counts the visible rows.</summary>
        public object GetTotalSummaryValue(GridSummaryItem item) => _totals.TryGetValue(item, out var value) ? value : null;

        internal override void OnRowsChanged()
        {
            foreach (var item in TotalSummary)
            {
                // No per-row Calculate step is raised between these two, and the arguments carry
                // no value to set, so a handler cannot change the total; DevExpress calls the
                // handler for each row and takes the total value the handler sets.
                CustomSummary?.Invoke(this, new CustomSummaryEventArgs(CustomSummaryProcess.Start));
                // Each item gets the visible row count, whatever summary it asks for; DevExpress
                // computes the item's own summary type. With two rows left after a search, every
                // total here is 2.
                _totals[item] = VisibleRowCount;
                CustomSummary?.Invoke(this, new CustomSummaryEventArgs(CustomSummaryProcess.Finalize));
            }
            EndGrouping?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class TreeListControl : DataControlBase { }

    public abstract class DataViewBase : Control
    {
        internal DataControlBase DataControl;

        public UseLightweightTemplates UseLightweightTemplates { get; set; }

        /// <summary>Called after the data or the columns changed; the base shows the columns again when they did.</summary>
        protected internal virtual void OnDataChanged(bool rebuildVisibleColumns)
        {
            if (rebuildVisibleColumns) DataControl?.BuildColumns();
        }

        /// <summary>Sizes each column to its header and cells.</summary>
        public void BestFitColumns()
        {
            foreach (var column in DataControl?.Grid.Columns ?? Enumerable.Empty<DataGridColumn>()) column.Width = DataGridLength.Auto;
        }

        public void ShowPrintPreview(FrameworkElement owner)
        {
            var link = new PrintableControlLink(this);
            var window = new Window { Owner = owner == null ? null : Window.GetWindow(owner), Title = "Print Preview",
                Content = new DocumentPreview { Model = new LinkPreviewModel(link) } };
            link.CreateDocument(false);
            // Modal here, so the call returns only once the preview window is closed; DevExpress
            // keeps ShowPrintPreview modeless and offers ShowPrintPreviewDialog for a modal
            // preview.
            window.ShowDialog();
        }

        public void ExportToCsv(string filePath) => Export.Csv(filePath, DataControl.ToTable());

        public void ExportToHtml(string filePath) => Export.Html(filePath, DataControl.ToTable());

        public void ExportToMht(string filePath) => Export.Mht(filePath, DataControl.ToTable());

        public void ExportToPdf(string filePath) => Export.Pdf(filePath, DataControl.ToTable());

        public void ExportToRtf(string filePath) => Export.Rtf(filePath, DataControl.ToTable());

        public void ExportToXls(string filePath) => Export.Xls(filePath, DataControl.ToTable());

        public void ExportToXlsx(string filePath) => Export.Xlsx(filePath, DataControl.ToTable());
    }

    public class TableView : DataViewBase
    {
        private bool _allowEditing = true;

        public bool AllowEditing
        {
            get => _allowEditing;
            set
            {
                _allowEditing = value;
                DataControl?.ApplyView();
            }
        }

        /// <summary>Kept for the callers; this grid has no group panel.</summary>
        public bool ShowGroupPanel { get; set; } = true;

        /// <summary>Raised when an edited cell is about to take its new value.</summary>
        public event EventHandler<CellValueChangedEventArgs> CellValueChanging;

        /// <summary>
        /// Raised once per edit from the DataGrid's CellEditEnding, which also fires when an edit
        /// is cancelled, and it passes only the column; DevExpress raises CellValueChanging as the
        /// editor's value changes and passes the row handle and value too.
        /// </summary>
        internal void OnCellValueChanging(GridColumn column) => CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(column));

        /// <summary>Commits the cell being edited to its row.</summary>
        public void PostEditor() => Dispatcher.BeginInvoke(new Action(() => DataControl?.Grid.CommitEdit()));

        public void ShowSearchPanel(bool moveFocus) => DataControl?.ShowSearch(moveFocus);
    }

    public class TreeListView : DataViewBase { }
}

namespace DevExpress.Xpf.Editors.Internal
{
    public interface ISelectorEdit { }
}

namespace DevExpress.Xpf.Editors.Popups
{
    public enum SelectionEventMode { MouseDown, MouseUp }
}

namespace DevExpress.Xpf.Grid.LookUp
{
    using DevExpress.Xpf.Editors.Internal;
    using DevExpress.Xpf.Editors.Popups;

    /// <summary>Style of a search lookup editor; a subclass says on which mouse event a row is taken.</summary>
    public class SearchLookUpEditStyleSettings : DependencyObject
    {
        protected virtual SelectionEventMode GetSelectionEventMode(ISelectorEdit edit) => SelectionEventMode.MouseDown;
    }
}
