// Stand-in for the Outlook object model: folder views. Every view is a table view; a folder starts with one
// ("Messages" in mail folders, "List" in the others) and a new view gets the same standard columns. XML gives and
// takes a view's columns, sort and grouping, so a view's layout can be copied to another.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook
{
	public class ViewsClass : Views
	{
		internal static readonly string[] StandardColumns = { "Importance", "Icon", "Flag Status", "Attachment", "From", "Subject", "Received", "Size", "Categories", "Follow Up Flag" };
		internal readonly FolderClass Folder;
		private readonly List<TableViewClass> _list = new List<TableViewClass>();

		internal ViewsClass(FolderClass folder)
		{
			Folder = folder;
			Current = Add(folder.DefaultItemType == OlItemType.olMailItem ? "Messages" : "List", OlViewType.olTableView);
		}

		internal View Current { get; set; }

		/// <summary>By 1-based position or by name; null when no view has the name.</summary>
		public View this[object Index] => Index is string name ? _list.Snapshot().FirstOrDefault(v => v.Name == name) : _list.Snapshot()[Convert.ToInt32(Index) - 1];

		public View Add(string Name, OlViewType ViewType, OlViewSaveOption SaveOption = OlViewSaveOption.olViewSaveOptionThisFolderEveryone)
		{
			var view = new TableViewClass(this, Name);
			lock (_list)
			{
				if (_list.Any(v => v.Name == Name)) throw new COMException($"A view named '{Name}' already exists.");
				_list.Add(view);
			}
			return view;
		}

		public IEnumerator GetEnumerator() => _list.Snapshot().GetEnumerator();
		internal void Remove(TableViewClass view) { lock (_list) _list.Remove(view); }
	}

	public class TableViewClass : TableView
	{
		private readonly ViewsClass _views;

		internal TableViewClass(ViewsClass views, string name)
		{
			_views = views;
			Name = name;
			foreach (var column in ViewsClass.StandardColumns) ViewFields.Add(column);
		}

		public Application Application => _views.Folder.App;
		public string Filter { get; set; } = "";
		public OrderFields GroupByFields { get; } = new OrderFieldsClass();
		public string Name { get; }
		public bool ShowNewItemRow { get; set; } = true;
		public bool ShowReadingPane { get; set; } = true;
		public OrderFields SortFields { get; } = new OrderFieldsClass();
		public ViewFields ViewFields { get; } = new ViewFieldsClass();

		public string XML
		{
			get => new XElement("view",
				ViewFields.Cast<ViewFieldClass>().Select(f => new XElement("column", new XAttribute("prop", f.ViewXMLSchemaName), new XAttribute("width", f.Width), new XAttribute("format", f.FieldFormat))),
				SortFields.Cast<(string Name, bool Descending)>().Select(f => new XElement("orderby", new XAttribute("prop", f.Name), new XAttribute("descending", f.Descending))),
				GroupByFields.Cast<(string Name, bool Descending)>().Select(f => new XElement("groupby", new XAttribute("prop", f.Name), new XAttribute("descending", f.Descending)))).ToString();
			set
			{
				var view = XElement.Parse(value);
				((ViewFieldsClass)ViewFields).Clear();
				foreach (var column in view.Elements("column"))
				{
					var format = ViewFields.Add((string)column.Attribute("prop")).ColumnFormat;
					format.Width = (int)column.Attribute("width");
					format.FieldFormat = (int)column.Attribute("format");
				}
				SortFields.RemoveAll();
				foreach (var order in view.Elements("orderby")) SortFields.Add((string)order.Attribute("prop"), (bool)order.Attribute("descending"));
				GroupByFields.RemoveAll();
				foreach (var group in view.Elements("groupby")) GroupByFields.Add((string)group.Attribute("prop"), (bool)group.Attribute("descending"));
			}
		}

		/// <summary>Makes this the folder's current view.</summary>
		public void Apply() => _views.Current = this;

		public void Delete() => _views.Remove(this);

		/// <summary>Views live in memory: a saved view is the view as it stands.</summary>
		public void Save() { }
	}

	public class ViewFieldsClass : ViewFields
	{
		private readonly List<ViewFieldClass> _list = new List<ViewFieldClass>();
		public int Count => _list.Count;
		public IEnumerator GetEnumerator() => _list.Snapshot().GetEnumerator();
		public ViewField Add(string PropertyName) => Insert(PropertyName, _list.Count + 1);

		/// <summary>Index is the 1-based position the new column takes.</summary>
		public ViewField Insert(string PropertyName, object Index)
		{
			var field = new ViewFieldClass(PropertyName);
			lock (_list)
			{
				if (_list.Any(f => f.ViewXMLSchemaName == PropertyName)) throw new COMException($"The column '{PropertyName}' is already in the view.");
				_list.Insert(Math.Min(Convert.ToInt32(Index) - 1, _list.Count), field);
			}
			return field;
		}

		/// <summary>Index is the 1-based position of the column.</summary>
		public void Remove(object Index)
		{
			lock (_list)
			{
				var index = Convert.ToInt32(Index);
				if (index < 1 || index > _list.Count) throw new COMException($"No column {Index}.");
				_list.RemoveAt(index - 1);
			}
		}

		internal void Clear() { lock (_list) _list.Clear(); }
	}

	public class ViewFieldClass : ViewField, ColumnFormat
	{
		internal ViewFieldClass(string name) => ViewXMLSchemaName = name;
		public ColumnFormat ColumnFormat => this;
		internal string ViewXMLSchemaName { get; }
		public int FieldFormat { get; set; }
		public int Width { get; set; } = 10;
	}

	/// <summary>The fields a view sorts or groups by, with their direction.</summary>
	public class OrderFieldsClass : OrderFields
	{
		private readonly List<(string Name, bool Descending)> _list = new List<(string, bool)>();
		public IEnumerator GetEnumerator() => _list.Snapshot().GetEnumerator();
		public void RemoveAll() { lock (_list) _list.Clear(); }
		public void Add(string PropertyName, bool IsDescending = false) { lock (_list) _list.Add((PropertyName, IsDescending)); }
	}
}
