using System;
using Evtalix.Framework;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook
{
	/// <summary>
	/// The running Outlook the wrapper speaks for: its version, windows and the application,
	/// explorer and inspector events turned into the wrapper's events. The last wrapper made is
	/// Instance, which the folders and the store use.
	/// </summary>
	public partial class OlApplicationWrapper
	{
		public OlApplicationWrapper(Application application)
		{
			Application = application;
			Version = application.Version;
			Explorers = application.Explorers;
			Inspectors = application.Inspectors;
			Instance = this;

			application.NewMailEx += OnNewMailEx;
			application.ItemSend += OnItemSend;
			Inspectors.NewInspector += OnNewInspector;
			foreach (Explorer explorer in Explorers)
			{
				SubscribeNewExplorer(explorer);
			}
			Explorers.NewExplorer += OnNewExplorer;
		}

		/// <summary>
		/// A window's selection goes out as ItemSelected with the window, a switch of folder as
		/// FolderSwitchAsync with the folder now shown, and its closing as ExplorerClosed.
		/// </summary>
		private void SubscribeNewExplorer(Explorer explorer)
		{
			ExplorerEvents_10_Event events = explorer;
			lock (explorerEvents)
			{
				if (explorerEvents.Contains(events))
				{
					return;
				}
				explorerEvents.Add(events);
			}

			events.SelectionChange += () => _logger.DoAndHandleAsNonCriticalException(() =>
				ItemSelected?.Invoke(this, Tuple.Create(explorer.Wrap(), explorer.Selection.Wrap())), "Explorer.SelectionChange");
			events.FolderSwitch += () => idleRun(() => _logger.DoAndHandleAsNonCriticalException(() =>
				FolderSwitchAsync?.Invoke(this, new Common.EventArgs<FolderWrapper>(explorer.CurrentFolder?.Wrap())), "Explorer.FolderSwitch"));
			events.Close += () =>
			{
				lock (explorerEvents)
				{
					explorerEvents.Remove(events);
				}
				_logger.DoAndHandleAsNonCriticalException(() => ExplorerClosed?.Invoke(this, System.EventArgs.Empty), "Explorer.Close");
				idleRun(() => ExplorerClosedAsync?.Invoke(this, System.EventArgs.Empty), "Explorer.Close");
			};
		}
	}
}
