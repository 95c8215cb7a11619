using System.Windows.Threading;

namespace Evtalix.Office.Outlook
{
	/// <summary>
	/// Lets the current thread's dispatcher run what is queued on it (input, drawing, a progress
	/// window) before a long synchronous job goes on.
	/// </summary>
	public static class DispatcherUtil
	{
		public static void DoEvents()
		{
			var frame = new DispatcherFrame();
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
				new DispatcherOperationCallback(f =>
				{
					((DispatcherFrame)f).Continue = false;
					return null;
				}), frame);
			Dispatcher.PushFrame(frame);
		}
	}
}
