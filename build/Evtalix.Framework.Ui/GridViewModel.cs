/*
 * Holds the state a grid view binds to for rows of type T: the row collection, a selected item,
 * filter text, panel switches and an ordered list of column models. Subclasses describe columns in
 * GenerateColumns by calling AddColumnFor with property lambdas. Each lambda becomes a dotted
 * field name, a header looked up in the entry assembly's resources, and a running index.
 * OnInitialize resets that index, rebuilds the columns, renumbers the visible ones from zero,
 * hooks data change tracking and creates PrintCommand. Changes to the rows set IsDataChanged
 * unless IsDataBinding is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using System.Linq.Expressions;
using System.Resources;
using System.Windows.Input;
using System.Collections.ObjectModel;

using System.Collections.Specialized;

using Evtalix.Framework.Extensions;

using NLog;


namespace Evtalix.Framework.Ui
{
	public class GridViewModel<T> : BarViewModel, IGridViewModel
	{
		public virtual string FilterString
		{
			get
			{
				return filterString;
			}
			set
			{
				// Ordinal comparison, so a change of case alone still counts as a change and
				// raises a notification.
				if (string.Equals(filterString, value, StringComparison.Ordinal))
				{
					return;
				}

				filterString = value;
				NotifyOfPropertyChange(() => FilterString);
			}
		}

		private string filterString;

		/// <summary>
		/// Next index handed out by AddColumnFor. It starts at 1 and is reset to 1 in OnInitialize
		/// before columns are generated.
		/// </summary>
		private int _columnIndex = 1;

		/// <summary>
		/// Only this constructor creates NewItemsData, which is get-only, and turns the search
		/// panel on. The design-mode constructor creates none of these, and InitOnDesign only
		/// creates Columns and Data.
		/// </summary>
		public GridViewModel()
		{
			if (Columns == null)
			{
				Columns = new BindableCollection<GridColumnModel>();
			}

			if (Data == null)
			{
				Data = new BindableCollection<T>();
			}

			if (NewItemsData == null)
			{
				NewItemsData = new BindableCollection<T>();
			}

			AllowSearchPanel = true;
		}

		public GridViewModel(bool assertDesignMode) : base(assertDesignMode)
		{

		}
		protected override void InitOnDesign()
		{
			base.InitOnDesign();
			if (Columns == null)
			{
				Columns = new BindableCollection<GridColumnModel>();
			}

			// Design-time columns are generated without resetting _columnIndex or calling
			// AssignIndexes, so they keep the 1-based indexes from AddColumnFor.
			GenerateColumns(Columns);

			if (Data == null)
			{
				Data = new BindableCollection<T>();
			}
		}

		public ObservableCollection<GridColumnModel> Columns
		{
			get
			{
				return columns;
			}
			private set
			{
				if (Equals(Columns, value))
				{
					return;
				}

				columns = value;
				NotifyOfPropertyChange(() => Columns);
			}
		}

		private ObservableCollection<GridColumnModel> columns;

		public bool ShowGroupPanel
		{
			get
			{
				return showGroupPanel;
			}
			set
			{
				if (showGroupPanel == value)
				{
					return;
				}

				showGroupPanel = value;
				NotifyOfPropertyChange(() => ShowGroupPanel);
			}
		}

		private bool showGroupPanel;

		public bool ShowSearchPanel
		{
			get
			{
				return showSearchPanel;
			}
			set
			{
				if (showSearchPanel == value)
				{
					return;
				}

				showSearchPanel = value;
				NotifyOfPropertyChange(() => ShowSearchPanel);
			}
		}

		private bool showSearchPanel;

		public bool AllowSearchPanel
		{
			get
			{
				return allowSearchPanel;
			}
			set
			{
				if (allowSearchPanel == value)
				{
					return;
				}

				allowSearchPanel = value;
				NotifyOfPropertyChange(() => AllowSearchPanel);
			}
		}

		private bool allowSearchPanel;


		public bool ShowTotalSummary
		{
			get
			{
				return showTotalSummary;
			}
			set
			{
				if (showTotalSummary == value)
				{
					return;
				}

				showTotalSummary = value;
				NotifyOfPropertyChange(() => ShowTotalSummary);
			}
		}

		private bool showTotalSummary;

		public BindableCollection<T> NewItemsData { get; }

		public BindableCollection<T> Data
		{
			get
			{
				return data;
			}
			set
			{
				if (Equals(Data, value))
				{
					return;
				}

				data = value;
				NotifyOfPropertyChange(() => Data);
			}
		}
		private BindableCollection<T> data;

		public virtual T SelectedItem
		{
			get
			{
				return selectedItem;
			}
			set
			{
				if (Equals(selectedItem, value))
				{
					return;
				}

				selectedItem = value;
				NotifyOfPropertyChange(() => SelectedItem);
			}
		}

		private T selectedItem;

		protected void IncludeNewItemsData()
		{
			// Appends the items of NewItemsData not already in Data, using Contains and thus the
			// default equality of T; items already present are skipped.
			Data.AddRange(NewItemsData.Where(x => !Data.Contains(x)));
		}

		public virtual void OpenWebDetails()
		{

		}

		protected virtual void GenerateColumns(ICollection<GridColumnModel> columns)
		{
		}

		protected GridColumnModel AddColumnFor<TProperty>(Expression<Func<T, TProperty>> property)
		{
			return AddColumnFor(property, a => { });
		}

		/// <summary>
		/// The beforeAdd callback sees the column with its field name, header and index already set
		/// but before it is in Columns, so settings made there are in place when the collection
		/// raises its add notification.
		/// </summary>
		protected GridColumnModel AddColumnFor<TProperty>(Expression<Func<T, TProperty>> property,
			Action<GridColumnModel> beforeAdd)
		{
			var fieldName = GetFieldName(property);

			// Index takes the current counter and then increments it: the first column after a
			// reset gets 1, the next 2.
			var column = new GridColumnModel
			{
				FieldName = fieldName,
				Header = GetHeaderValue(fieldName),
				Index = _columnIndex++
			};

			beforeAdd(column);

			Columns.Add(column);

			return column;
		}

		/// <summary>
		/// Builds the dotted member path of a lambda by walking nested member accesses from the
		/// outermost member inward: x =&gt; x.Customer.Address.City gives City, then Address.City,
		/// then Customer.Address.City, stopping at the parameter, which is not a MemberExpression.
		/// </summary>
		protected string GetFieldName<TProperty>(Expression<Func<T, TProperty>> property)
		{
			var memberExpression = property.Body as MemberExpression;
			// A body that is not a plain member access, such as a method call or a conversion to
			// another type, is rejected with ArgumentException.
			if (memberExpression == null)
			{
				throw new ArgumentException("property must be a MemberExpression");
			}

			var fieldName = memberExpression.Member.Name;
			var innerExpression = memberExpression.Expression as MemberExpression;
			while (innerExpression != null && innerExpression.NodeType == ExpressionType.MemberAccess)
			{
				fieldName = innerExpression.Member.Name + "." + fieldName;
				innerExpression = innerExpression.Expression as MemberExpression;
			}

			return fieldName;
		}

		/// <summary>
		/// Throws InvalidOperationException naming the field when ColumnIfPresent finds nothing, so
		/// callers that need the column fail at once.
		/// </summary>
		protected virtual GridColumnModel Column<TProperty>(Expression<Func<T, TProperty>> property)
		{
			var column = ColumnIfPresent(property);
			if (column == null)
			{
				throw new InvalidOperationException("Column " + GetFieldName(property) + " not found.");
			}
			return column;
		}

		protected virtual GridColumnModel ColumnIfPresent<TProperty>(Expression<Func<T, TProperty>> property)
		{
			// The first column whose FieldName equals the expression's dotted path is returned, or
			// null when none matches.
			return Columns.FirstOrDefault(c => c.FieldName == GetFieldName(property));
		}

		protected virtual GridColumnModel GroupBy<TProperty>(Expression<Func<T, TProperty>> property)
		{
			// Throws through Column if no column was generated for the property.
			var column = Column(property);

			column.IsGrouped = true;

			return column;
		}

		protected void Ungroup()
		{
			foreach (var i in Columns)
			{
				if (i.IsGrouped)
				{
					i.IsGrouped = false;
				}
			}
		}

		protected void ClearSorting()
		{
			foreach (var i in Columns)
			{
				// Every column, grouped or not, is reset to SortOrder.None.
				i.SortBy(SortOrder.None);
			}
		}

		protected virtual void AssignIndexes()
		{
			var idx = 0;
			// Renumbers only visible columns from 0 in their order in Columns; hidden columns keep
			// their index, so with A, hidden B and C the result is A=0, C=1 and B unchanged.
			foreach (var i in Columns.Where(x => x.IsVisible))
			{
				i.Index = idx++;
			}
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			// Reset before GenerateColumns so AddColumnFor numbering starts at 1 again;
			// AssignIndexes then replaces those indexes for visible columns.
			_columnIndex = 1;

			GenerateColumns(Columns);
			AssignIndexes();

			this.IfChanged(p => p.Data)
				.Do(() =>
				{
					// A Reset event goes through OnDataChanged first; then the current Data, if it
					// raises collection changes, is subscribed so later edits reach
					// OnDataCollectionChanged.
					OnDataChanged(Data, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

					if (Data is INotifyCollectionChanged notifyDataCollection)
					{
						notifyDataCollection.CollectionChanged += OnDataCollectionChanged;
					}
				})
				.DisposeWith(Handlers);

			// Each execution ignores its parameter and calls OnPrint.
			PrintCommand = new DelegateCommand<object>(a => OnPrint());
		}

		protected override void OnModelBinded()
		{
			// Subscribes to the Data collection present at binding time before the base class
			// continues.
			Data.CollectionChanged += OnDataCollectionChanged;

			base.OnModelBinded();
		}

		/// <summary>
		/// Forwards to the overridable OnDataChanged and then applies the same IsDataBinding check
		/// itself, so IsDataChanged is set even when an override does not call the base.
		/// </summary>
		private void OnDataCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			OnDataChanged(sender, notifyCollectionChangedEventArgs);

			if (IsDataBinding)
			{
				return;
			}

			IsDataChanged = true;
		}

		protected virtual void OnDataChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
		{
			// Changes made while IsDataBinding is true do not mark the data as changed.
			if (IsDataBinding)
			{
				return;
			}

			IsDataChanged = true;
		}

		public ICommand PrintCommand
		{
			get { return printCommand; }
			private set
			{
				if (Equals(printCommand, value))
				{
					return;
				}

				printCommand = value;
				NotifyOfPropertyChange(() => PrintCommand);
			}
		}

		private ICommand printCommand;

		public event EventHandler Print;
		protected virtual void OnPrint()
		{
			// Copying the delegate to a local means a handler removed between the null check and
			// the call cannot cause a null reference.
			var handler = Print;
			handler?.Invoke(this, EventArgs.Empty);
		}

		private static readonly ILogger _logger = LogManager.GetLogger("GridViewModel");

		/// <summary>
		/// On first use, finds a manifest resource in the entry assembly whose name contains
		/// GridHeaders and caches a ResourceManager for it in this instance. The key is the name of
		/// T, an underscore, and the field name with dots turned to underscores: T named Order with
		/// key Customer.Name gives Order_Customer_Name.
		/// </summary>
		public string GetHeaderValue(string key)
		{
			try
			{
				if (_headerResourceManager == null)
				{
					var entryAssembly = EvtalixApplication.GetEntryAssembly();
					string resName = entryAssembly.GetManifestResourceNames()
											.FirstOrDefault(m => m.Contains("GridHeaders"));
					// With no such resource the field name itself becomes the header, and the
					// manager stays null, so the search repeats on the next call.
					if (resName == null)
						return key;

					// ResourceManager expects the base name without the .resources extension.
					_headerResourceManager = new ResourceManager(resName.Replace(".resources", ""), entryAssembly);
				}
				// GetString returns null when the key is missing, so a header can be null.
				string retval = _headerResourceManager.GetString(string.Format("{0}_{1}", typeof(T).Name, key.Replace(".", "_")));
				return retval;
			}
			catch (Exception e)
			{
				// Any failure is logged and yields an empty header instead of propagating.
				_logger.Error(e, string.Format("An exception while loading grid header for {0}", key));
			}
			return string.Empty;
		}
		private ResourceManager _headerResourceManager = null;
	}
}
