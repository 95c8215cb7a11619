/*
 * Holds the display settings of one grid column as an observable object. Every property setter
 * returns early when the value is unchanged and otherwise raises a change notification, so bound
 * grids update only on real changes. The constructor sets the defaults: visible, read-only, font
 * size 12, and the default sort mode, group interval and column type. The fluent methods each set
 * one or two properties and return the same instance for chaining. For example, new
 * GridColumnModel().SetWidth(100).Editable().GroupBy() ends with FixedWidth true, Width 100,
 * IsReadOnly false, IsGrouped true and GroupInterval Default. ColumnType decides which cell
 * template GridColumnTemplateSelector picks.
 */
using System;
using Evtalix.Framework.Settings.Meta;


namespace Evtalix.Framework.Ui
{
	public class GridColumnModel : NotifyObjectBase
	{
		#region ShadowVariables
		private string _fieldName;
		private int _width;
		private string _header;
		private GridColumnType _columnType;
		private bool _fixedWidth;
		private bool _isVisible;
		private bool _isReadOnly;
		private int _fontSize;
		private bool _isGrouped;
		private SortOrder _sortOrder;
		private SortMode _sortMode;
		private int _index;
		private GroupInterval _groupInterval; 
		#endregion

		#region Properties
		#region Public
	
		public string FieldName
		{
			get { return _fieldName; }
			set
			{
				// The ordinal comparison means a case change such as "Name" to "name" counts as a
				// new value and notifies; two nulls are equal and do not.
				if (string.Equals(_fieldName, value, StringComparison.Ordinal))
					return;

				_fieldName = value;
				NotifyOfPropertyChange(nameof(FieldName));
			}
		}

		public int Width
		{
			get { return _width; }
			set
			{
				if (_width == value)
					return;

				_width = value;
				NotifyOfPropertyChange(nameof(Width));
			}
		}

		public string Header
		{
			get { return _header; }
			set
			{
				if (string.Equals(_header, value, StringComparison.Ordinal))
					return;

				_header = value;
				NotifyOfPropertyChange(nameof(Header));
			}
		}

		public GridColumnType ColumnType
		{
			get { return _columnType; }
			set
			{
				if (_columnType == value)
					return;

				_columnType = value;
				NotifyOfPropertyChange(nameof(ColumnType));
			}
		}

		public bool FixedWidth
		{
			get { return _fixedWidth; }
			set
			{
				if (_fixedWidth == value)
					return;

				_fixedWidth = value;
				NotifyOfPropertyChange(nameof(FixedWidth));
			}
		}

		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
				if (_isVisible == value)
					return;

				_isVisible = value;
				NotifyOfPropertyChange(nameof(IsVisible));
			}
		}

		public bool IsGrouped
		{
			get { return _isGrouped; }
			set
			{
				if (_isGrouped == value)
					return;

				_isGrouped = value;
				NotifyOfPropertyChange(nameof(IsGrouped));
			}
		}

		public SortOrder SortOrder
		{
			get { return _sortOrder; }
			set
			{
				if (_sortOrder == value)
					return;

				_sortOrder = value;
				NotifyOfPropertyChange(nameof(SortOrder));
			}
		}

		public SortMode SortMode
		{
			get { return _sortMode; }
			set
			{
				if (_sortMode == value)
					return;

				_sortMode = value;
				NotifyOfPropertyChange(nameof(SortMode));
			}
		}

		public bool IsReadOnly
		{
			get { return _isReadOnly; }
			set
			{
				if (_isReadOnly == value)
					return;

				_isReadOnly = value;
				NotifyOfPropertyChange(nameof(IsReadOnly));
			}
		}

		public int FontSize
		{
			get
			{
				return _fontSize;
			}
			set
			{
				if (_fontSize == value)
					return;

				_fontSize = value;
				NotifyOfPropertyChange(nameof(FontSize));
			}
		}

		public int Index
		{
			get { return _index; }
			set
			{
				if (_index == value)
					return;

				_index = value;
				NotifyOfPropertyChange(nameof(Index));
			}
		}

		public GroupInterval GroupInterval
		{
			get { return _groupInterval; }
			set
			{
				if (_groupInterval == value)
					return;

				_groupInterval = value;
				NotifyOfPropertyChange(nameof(GroupInterval));
			}
		}
		#endregion
		#endregion

		#region Ctor

		/// <summary>
		/// The defaults are assigned through the setters, so a value equal to the field's zero
		/// default raises no notification.
		/// </summary>
		public GridColumnModel()
		{
			IsVisible = true;
			IsReadOnly = true;
			FontSize = 12;
			SortOrder = SortOrder.None;
			SortMode = SortMode.Default;
			GroupInterval = GroupInterval.Default;
			ColumnType = GridColumnType.Default;

		}
		#endregion

		#region Methods

		public GridColumnModel SetVisible(bool isVisible)
		{
			IsVisible = isVisible;
			return this;
		}

		public GridColumnModel Hide()
		{
			return SetVisible(false);
		}

		public GridColumnModel Show()
		{
			return SetVisible(true);
		}

		public GridColumnModel SetReadOnly(bool isReadOnly)
		{
			IsReadOnly = isReadOnly;
			return this;
		}

		public GridColumnModel SetFontSize(int fontSize)
		{
			FontSize = fontSize;
			return this;
		}

		/// <summary>
		/// Setting a width also pins it by making FixedWidth true, while assigning Width directly
		/// leaves FixedWidth as it is.
		/// </summary>
		public GridColumnModel SetWidth(int width)
		{
			FixedWidth = true;
			Width = width;
			return this;
		}

		public GridColumnModel Editable()
		{
			return SetReadOnly(false);
		}

		public GridColumnModel AsImage()
		{
			return AsTemplate(GridColumnType.Image);
		}

		public GridColumnModel AsAvatar()
		{
			return AsTemplate(GridColumnType.Avatar);
		}

		/// <summary>
		/// Sizes relative to the constructor default of 12: small is 8 and big is 14.
		/// </summary>
		public GridColumnModel IsSmallSize()
		{
			return SetFontSize(8);
		}

		public GridColumnModel IsBigSize()
		{
			return SetFontSize(14);
		}

		public GridColumnModel SortBy(SortOrder sort)
		{
			SortOrder = sort;
			return this;
		}

		public GridColumnModel SetSortMode(SortMode sortMode)
		{
			SortMode = sortMode;
			return this;
		}

		/// <summary>
		/// Turns grouping on. No fluent method turns it off, so ungrouping means setting IsGrouped
		/// directly.
		/// </summary>
		public GridColumnModel GroupBy(GroupInterval groupInterval = GroupInterval.Default)
		{
			IsGrouped = true;
			GroupInterval = groupInterval;
			return this;
		}

		/// <summary>
		/// Column types without a shortcut, such as Progress, FileSize or IsDone, are set through
		/// this method.
		/// </summary>
		public GridColumnModel AsTemplate(GridColumnType columnType)
		{
			ColumnType = columnType;
			return this;
		}
		#endregion
	}
}
