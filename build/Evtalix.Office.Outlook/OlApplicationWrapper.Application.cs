using System;
using System.Collections.Generic;
using Evtalix.Framework;
using Evtalix.Office.Common;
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
		/// <summary>
		/// The folders the explorers have shown (by EntryID), whose items' moves and deletes are
		/// watched; a folder's events last as long as this reference.
		/// </summary>
		private readonly Dictionary<string, MAPIFolder> _shownFolders = new Dictionary<string, MAPIFolder>();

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
			WatchItemMoves(explorer.CurrentFolder);
			events.FolderSwitch += () => WatchItemMoves(explorer.CurrentFolder);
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

		/// <summary>
		/// Watches the items of a folder an explorer shows: the user moves and deletes items there.
		/// </summary>
		private void WatchItemMoves(MAPIFolder folder)
		{
			if (folder == null)
			{
				return;
			}
			lock (_shownFolders)
			{
				if (_shownFolders.ContainsKey(folder.EntryID))
				{
					return;
				}
				_shownFolders[folder.EntryID] = folder;
			}
			((MAPIFolderEvents_12_Event)folder).BeforeItemMove +=
				(object item, MAPIFolder moveTo, ref bool cancel) => OnBeforeItemMove(folder, item, moveTo, ref cancel);
		}

		/// <summary>
		/// An add-in item (a task, or a task's calendar entry) leaving a folder: moved to its store's
		/// Deleted Items, or deleted outright (no target), it goes out as BeforeAddinItemDelete, else
		/// as BeforeAddinItemMove; a handler's Cancel keeps it where it is.
		/// </summary>
		private void OnBeforeItemMove(MAPIFolder folder, object item, MAPIFolder moveTo, ref bool cancel)
		{
			if (!AddinItemsFilter.IsValidItem(item) && !AddinItemsFilter.IsValidTaskCalendarEventAdapterItem(item))
			{
				return;
			}

			var args = new CancelMoveEventArgs<object, FolderWrapper, FolderWrapper>(item) { From = folder.Wrap(), To = moveTo?.Wrap() };
			var cancelled = false;
			_logger.DoAndHandleAsCriticalException(() =>
			{
				var deletedItems = NameSpace.GetStoreFromID(folder.StoreID).GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
				if (moveTo == null || moveTo.EntryID == deletedItems.EntryID)
				{
					BeforeAddinItemDelete?.Invoke(this, args);
				}
				else
				{
					BeforeAddinItemMove?.Invoke(this, args);
				}
				cancelled = args.Cancel;
			}, "Folder.BeforeItemMove");
			if (cancelled)
			{
				cancel = true;
			}
		}
	}
}
