using System;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.TimeTracker.Addin
{
	/// <summary>
	/// The wrapper of an open Outlook item window: a new Id for it, and its Close event listened to
	/// until the wrapper is disposed.
	/// </summary>
	public partial class InspectorWrapper
	{
		public InspectorWrapper(Inspector inspector)
		{
			Id = Guid.NewGuid();
			Inspector = inspector;
			((InspectorEvents_10_Event)Inspector).Close += Inspector_Close;
		}

		public void Dispose()
		{
			if (Inspector == null)
			{
				return;
			}

			((InspectorEvents_10_Event)Inspector).Close -= Inspector_Close;
			Inspector = null;
		}
	}
}
