/*
 * Wraps an Outlook inspector. When the inspector closes, Close is raised with the inspector and
 * then Closed is raised with the wrapper's Id. After that the wrapper disposes itself.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using System.Runtime.InteropServices;

namespace Evtalix.TimeTracker.Addin
{
	public partial class InspectorWrapper : IInspectorWrapper, IDisposable
	{
		public event InspectorWrapperClosedEventHandler Closed;

		public event InspectorWrapperCloseEventHandler Close;

		public Guid Id { get; private set; }

		public Inspector Inspector { get; private set; }

		private void Inspector_Close()
		{
			try
			{
				OnClose();
			}
			finally
			{
				// Closed runs in the finally block, so it fires even when a Close handler throws.
				// In that case Dispose is skipped.
				var handler = Closed;
				if (handler != null)
				{
					handler(Id);
				}
			}
			Dispose();
		}

		protected virtual void OnClose()
		{
			var handler = Close;
			if (handler != null)
			{
				handler(Inspector);
			}
		}
	}
}
