using System;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook
{
	/// <summary>
	/// An Outlook explorer window. Two wrappers are the same window when the explorer objects have the
	/// same hash code, which is what the attacher and the task listener compare when windows close.
	/// </summary>
	public class ExplorerWrapper : IEquatable<ExplorerWrapper>
	{
		private readonly Explorer _explorer;

		public ExplorerWrapper(Explorer explorer)
		{
			_explorer = explorer;
			HashCode = explorer?.GetHashCode() ?? 0;
		}

		public int HashCode { get; }

		/// <summary>
		/// The window a custom task pane is added to.
		/// </summary>
		public object GetInstanceForCustomTaskPane()
		{
			return _explorer;
		}

		public bool Equals(ExplorerWrapper other)
		{
			return other != null && other.HashCode == HashCode;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ExplorerWrapper);
		}

		public override int GetHashCode()
		{
			return HashCode;
		}

		public override string ToString()
		{
			return $"Explorer#{HashCode}";
		}
	}
}
