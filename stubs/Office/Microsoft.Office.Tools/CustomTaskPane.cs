// Stand-in for the VSTO runtime (Microsoft.Office.Tools): task panes an add-in docks in an Outlook window. The
// stand-in shows no window: a pane keeps its state and raises its change events. DockPosition holds the
// project's MsoCTPDockPosition (declared in the add-in's own assembly), so it is dynamic.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Office.Tools
{
	public class CustomTaskPane : IDisposable
	{
		private bool _visible;
		private dynamic _dockPosition;

		public int Width { get; set; }

		public bool Visible
		{
			get => _visible;
			set { if (_visible == value) return; _visible = value; VisibleChanged?.Invoke(this, EventArgs.Empty); }
		}

		public dynamic DockPosition
		{
			get => _dockPosition;
			set { if (Equals(_dockPosition, value)) return; _dockPosition = value; DockPositionChanged?.Invoke(this, EventArgs.Empty); }
		}

		public event EventHandler VisibleChanged;
		public event EventHandler DockPositionChanged;

		/// <summary>Nothing to free: the pane has no window.</summary>
		public void Dispose() { }
	}

	public class CustomTaskPaneCollection
	{
		private readonly List<CustomTaskPane> _panes = new List<CustomTaskPane>();

		public CustomTaskPane Add(UserControl control, string title, object window)
		{
			var pane = new CustomTaskPane();
			_panes.Add(pane);
			return pane;
		}

		public bool Remove(CustomTaskPane customTaskPane) => _panes.Remove(customTaskPane);
	}
}
