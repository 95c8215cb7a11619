// Stand-in for the Outlook object model: an in-memory Outlook. ApplicationClass is a running Outlook with one
// profile (NameSpaceClass) whose default store holds the standard folders, and one explorer open on the Inbox.
// Stores added with AddStore live in memory under their .pst path. Items and folders get unique EntryIDs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

[assembly: InternalsVisibleTo("Redemption")]

namespace Microsoft.Office.Interop.Outlook
{
	public class ApplicationClass : Application
	{
		internal readonly List<Inspector> InspectorList = new List<Inspector>();
		internal Explorer Active;

		/// <summary>
		/// Unlike Outlook's ApplicationClass, which takes no arguments and attaches to the running
		/// Outlook, each instance here builds its own in-memory profile from these arguments.
		/// </summary>
		public ApplicationClass(string profileName = "Outlook", string userName = null, string userAddress = null)
		{
			Session = new NameSpaceClass(this, profileName, new RecipientClass(userName ?? profileName, userAddress));
			Explorers = new ExplorersClass(this);
			Inspectors = new InspectorsClass(this);
			Explorers.Add(Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
		}

		public NameSpace Session { get; }
		/// <summary>
		/// A fixed string, where Outlook reports the build that is installed.
		/// </summary>
		public string Version => "16.0.0.0";
		public Explorers Explorers { get; }
		public Inspectors Inspectors { get; }
		public Explorer ActiveExplorer() => Active;
		/// <summary>
		/// Type is ignored and the one session is returned for any string; Outlook supports only
		/// "MAPI" here.
		/// </summary>
		public NameSpace GetNamespace(string Type) => Session;

		/// <summary>A new item of the type, saved into the default folder of that type when Save is called.</summary>
		public object CreateItem(OlItemType ItemType) => ItemBase.Create(ItemType, null, ((NameSpaceClass)Session).DefaultFolderFor(ItemType));

		public void Quit()
		{
			foreach (var inspector in InspectorList.Snapshot()) inspector.Close(OlInspectorClose.olDiscard);
			foreach (Explorer explorer in Explorers.Cast<Explorer>().ToList()) explorer.Close();
		}

		public event ApplicationEvents_11_ItemSendEventHandler ItemSend;
		public event ApplicationEvents_11_NewMailExEventHandler NewMailEx;

		internal bool OnItemSend(object item)
		{
			var cancel = false;
			ItemSend?.Invoke(item, ref cancel);
			return !cancel;
		}

		internal void OnNewMail(string entryId) => NewMailEx?.Invoke(entryId);
	}

	public class NameSpaceClass : NameSpace
	{
		internal static readonly List<NameSpaceClass> Profiles = new List<NameSpaceClass>();
		internal readonly List<StoreClass> StoreList = new List<StoreClass>();

		internal NameSpaceClass(ApplicationClass application, string profileName, RecipientClass user)
		{
			App = application;
			CurrentProfileName = profileName;
			CurrentUser = user;
			StoreList.Add(new StoreClass(this, user.Address ?? profileName, null, true));
			lock (Profiles) Profiles.Add(this);
		}

		internal ApplicationClass App { get; }
		public OlObjectClass Class => OlObjectClass.olNamespace;
		public string CurrentProfileName { get; }
		internal RecipientClass CurrentUser { get; }
		public Store DefaultStore => StoreList[0];
		public Folders Folders => new FoldersClass(() => StoreList.Snapshot().Select(s => s.Root), null);
		/// <summary>
		/// Gives back this object itself, where Outlook gives the underlying MAPI session object.
		/// </summary>
		public object MAPIOBJECT => this;
		public Stores Stores => new StoresClass(StoreList.Snapshot());

		/// <summary>Opens the .pst at the path, or adds it as a new store named after the file.</summary>
		public void AddStore(object Store)
		{
			// Nothing is written to disk: Outlook creates the .pst file when it does not exist,
			// but a store added here lives only in memory.
			var path = (string)Store;
			lock (StoreList)
				if (!StoreList.Any(s => string.Equals(s.FilePath, path, StringComparison.OrdinalIgnoreCase)))
					StoreList.Add(new StoreClass(this, Path.GetFileNameWithoutExtension(path), path, false));
		}

		public void RemoveStore(MAPIFolder Folder)
		{
			lock (StoreList)
			{
				var store = StoreList.Skip(1).FirstOrDefault(s => s.Root == Folder) ?? throw new COMException("The folder is not the root of a store that can be removed.");
				StoreList.Remove(store);
			}
		}

		public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => StoreList[0].GetDefaultFolder(FolderType);

		public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null)
			=> SearchStores(EntryIDStore).SelectMany(s => s.Root.Tree()).FirstOrDefault(f => f.EntryID == EntryIDFolder) ?? throw NotFound(EntryIDFolder);

		public object GetItemFromID(string EntryIDItem, object EntryIDStore = null) => FindItem(EntryIDItem, EntryIDStore) ?? throw NotFound(EntryIDItem);

		public Store GetStoreFromID(string ID) => StoreList.FirstOrDefault(s => s.StoreID == ID) ?? throw NotFound(ID);

		internal ItemBase FindItem(string entryId, object storeId = null)
			=> SearchStores(storeId).SelectMany(s => s.Root.Tree()).SelectMany(f => f.ItemList.Snapshot()).FirstOrDefault(i => i.EntryID == entryId);

		internal IEnumerable<StoreClass> SearchStores(object storeId)
			=> StoreList.Snapshot().Where(s => storeId == null || storeId is System.Reflection.Missing || s.StoreID == (string)storeId);

		internal FolderClass DefaultFolderFor(OlItemType type)
		{
			switch (type)
			{
				case OlItemType.olAppointmentItem: return (FolderClass)GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
				case OlItemType.olContactItem: return (FolderClass)GetDefaultFolder(OlDefaultFolders.olFolderContacts);
				case OlItemType.olTaskItem: return (FolderClass)GetDefaultFolder(OlDefaultFolders.olFolderTasks);
				case OlItemType.olNoteItem: return (FolderClass)GetDefaultFolder(OlDefaultFolders.olFolderNotes);
				default: return (FolderClass)GetDefaultFolder(OlDefaultFolders.olFolderDrafts);
			}
		}

		internal static COMException NotFound(string id) => new COMException($"The operation failed. An object could not be found ({id}).");
	}

	public class StoresClass : Stores
	{
		private readonly List<StoreClass> _stores;
		internal StoresClass(List<StoreClass> stores) => _stores = stores;
		public int Count => _stores.Count;

		/// <summary>By 1-based position or by display name; a name no store has throws.</summary>
		public Store this[object Index] => Index is string name
			? _stores.FirstOrDefault(s => s.DisplayName == name) ?? throw NameSpaceClass.NotFound(name)
			: _stores[Convert.ToInt32(Index) - 1];

		public IEnumerator GetEnumerator() => _stores.GetEnumerator();
	}

	public class StoreClass : Store
	{
		private static readonly Dictionary<OlDefaultFolders, string> StandardFolders = new Dictionary<OlDefaultFolders, string>
		{
			[OlDefaultFolders.olFolderInbox] = "Inbox", [OlDefaultFolders.olFolderCalendar] = "Calendar", [OlDefaultFolders.olFolderContacts] = "Contacts",
			[OlDefaultFolders.olFolderTasks] = "Tasks", [OlDefaultFolders.olFolderNotes] = "Notes", [OlDefaultFolders.olFolderDrafts] = "Drafts",
			[OlDefaultFolders.olFolderSentMail] = "Sent Items",
		};

		internal readonly Dictionary<OlDefaultFolders, FolderClass> Defaults = new Dictionary<OlDefaultFolders, FolderClass>();

		internal StoreClass(NameSpaceClass session, string displayName, string filePath, bool isDefault)
		{
			Session = session;
			FilePath = filePath;
			Root = new FolderClass(this, null, displayName, OlItemType.olMailItem);
			Defaults[OlDefaultFolders.olFolderDeletedItems] = Root.AddFolder("Deleted Items", OlDefaultFolders.olFolderDeletedItems);
			if (isDefault)
				foreach (var folder in StandardFolders)
					Defaults[folder.Key] = Root.AddFolder(folder.Value, folder.Key);
		}

		internal FolderClass Root { get; }
		public string DisplayName => Root.Name;
		/// <summary>
		/// These three are fixed, so every store here reads as a local, non-Exchange store without
		/// conversation view, whatever it was added from.
		/// </summary>
		public OlExchangeStoreType ExchangeStoreType => OlExchangeStoreType.olNotExchange;
		public string FilePath { get; }
		public bool IsCachedExchange => false;
		public bool IsConversationEnabled => false;
		public bool IsDataFileStore => FilePath != null;
		public bool IsOpen => Session.StoreList.Contains(this);
		internal NameSpaceClass Session { get; }
		NameSpace _Store.Session => Session;
		public string StoreID { get; } = ItemBase.NewId();
		public MAPIFolder GetRootFolder() => Root;
		internal FolderClass GetDefaultFolder(OlDefaultFolders FolderType) => Defaults.TryGetValue(FolderType, out var folder) ? folder : throw NameSpaceClass.NotFound(FolderType.ToString());
		MAPIFolder _Store.GetDefaultFolder(OlDefaultFolders FolderType) => GetDefaultFolder(FolderType);
	}

	public class ExplorersClass : Explorers
	{
		private readonly ApplicationClass _application;
		internal readonly List<Explorer> List = new List<Explorer>();
		internal ExplorersClass(ApplicationClass application) => _application = application;
		public int Count => List.Count;
		public IEnumerator GetEnumerator() => List.Snapshot().GetEnumerator();

		/// <summary>Opens a window on the folder; it becomes the active explorer.</summary>
		public Explorer Add(object Folder)
		{
			var explorer = new ExplorerClass(_application, (MAPIFolder)Folder);
			lock (List) List.Add(explorer);
			_application.Active = explorer;
			NewExplorer?.Invoke(explorer);
			return explorer;
		}

		public event ExplorersEvents_NewExplorerEventHandler NewExplorer;
	}

	public class ExplorerClass : Explorer
	{
		private readonly ApplicationClass _application;
		private readonly List<object> _selection = new List<object>();

		internal ExplorerClass(ApplicationClass application, MAPIFolder folder)
		{
			_application = application;
			CurrentFolder = folder;
		}

		public Application Application => _application;
		public CommandBars CommandBars { get; } = new CommandBarsClass();
		public MAPIFolder CurrentFolder { get; private set; }
		/// <summary>
		/// Fixed and read-only here; Outlook reports the window's real position and size and lets
		/// them be set.
		/// </summary>
		public int Height => 600;
		public int Left => 0;
		public NavigationPane NavigationPane { get; } = new NavigationPaneClass();
		public int Top => 0;
		public int Width => 800;
		/// <summary>
		/// Always null, where Outlook gives the reply being written in the reading pane when there
		/// is one.
		/// </summary>
		public MailItem ActiveInlineResponse => null;
		public Selection Selection => new SelectionClass(_selection.Snapshot());

		/// <summary>Switching folders clears the selection, as Outlook does.</summary>
		public void SelectFolder(MAPIFolder Folder)
		{
			CurrentFolder = Folder;
			FolderSwitch?.Invoke();
			lock (_selection) _selection.Clear();
			SelectionChange?.Invoke();
		}

		/// <summary>Selects the item in the window, as a click does.</summary>
		public void AddToSelection(object Item)
		{
			lock (_selection) _selection.Add(Item);
			SelectionChange?.Invoke();
		}

		public void Close()
		{
			lock (((ExplorersClass)_application.Explorers).List) ((ExplorersClass)_application.Explorers).List.Remove(this);
			if (_application.Active == this) _application.Active = _application.Explorers.Cast<Explorer>().LastOrDefault();
			CloseEvent?.Invoke();
		}

		public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
		public event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
		private event ExplorerEvents_10_CloseEventHandler CloseEvent;
		event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event.Close { add => CloseEvent += value; remove => CloseEvent -= value; }
	}

	public class SelectionClass : Selection
	{
		private readonly List<object> _items;
		internal SelectionClass(List<object> items) => _items = items;
		public int Count => _items.Count;
		public IEnumerator GetEnumerator() => _items.GetEnumerator();
	}

	public class InspectorsClass : Inspectors
	{
		private readonly ApplicationClass _application;
		internal InspectorsClass(ApplicationClass application) => _application = application;
		public IEnumerator GetEnumerator() => _application.InspectorList.Snapshot().GetEnumerator();

		/// <summary>The item's window: the one it has, or a new one (NewInspector).</summary>
		internal Inspector Open(object item)
		{
			var open = _application.InspectorList.Snapshot().FirstOrDefault(i => i.CurrentItem == item);
			if (open != null) return open;
			var inspector = new InspectorClass(_application, item);
			lock (_application.InspectorList) _application.InspectorList.Add(inspector);
			NewInspector?.Invoke(inspector);
			return inspector;
		}

		public event InspectorsEvents_NewInspectorEventHandler NewInspector;
	}

	public class InspectorClass : Inspector
	{
		private readonly ApplicationClass _application;

		internal InspectorClass(ApplicationClass application, object item)
		{
			_application = application;
			CurrentItem = item;
		}

		public object CurrentItem { get; }

		/// <summary>Shows the window in front.</summary>
		public void Display(object Modal = null)
		{
			// No window is drawn and Modal is ignored: unlike Outlook, Display only moves this
			// inspector to the end of the list.
			lock (_application.InspectorList)
			{
				_application.InspectorList.Remove(this);
				_application.InspectorList.Add(this);
			}
		}

		/// <summary>olSave saves the item first; the item's Close event can keep the window open.</summary>
		public void Close(OlInspectorClose SaveMode)
		{
			if (CurrentItem is ItemBase item && !item.OnClose()) return;
			if (SaveMode == OlInspectorClose.olSave) ((OutlookItem)CurrentItem).Save();
			lock (_application.InspectorList) _application.InspectorList.Remove(this);
			CloseEvent?.Invoke();
		}

		private event InspectorEvents_10_CloseEventHandler CloseEvent;
		event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close { add => CloseEvent += value; remove => CloseEvent -= value; }
	}

	public class NavigationPaneClass : NavigationPane, NavigationPaneEvents_12_Event
	{
		private NavigationModule _current;

		internal NavigationPaneClass()
		{
			var modules = new NavigationModulesClass();
			Modules = modules;
			_current = modules.GetNavigationModule(OlNavigationModuleType.olModuleMail);
		}

		public NavigationModules Modules { get; }

		public NavigationModule CurrentModule
		{
			get => _current;
			set { _current = value; ModuleSwitch?.Invoke(value); }
		}

		public event NavigationPaneEvents_12_ModuleSwitchEventHandler ModuleSwitch;
	}

	public class NavigationModulesClass : NavigationModules
	{
		private readonly List<NavigationModule> _modules = Enum.GetValues(typeof(OlNavigationModuleType)).Cast<OlNavigationModuleType>()
			.Select(t => t == OlNavigationModuleType.olModuleSolutions ? new SolutionsModuleClass() : new NavigationModuleClass(t)).ToList<NavigationModule>();

		internal NavigationModulesClass()
		{
			for (var i = 0; i < _modules.Count; i++) _modules[i].Position = i + 1;
		}

		public NavigationModule GetNavigationModule(OlNavigationModuleType ModuleType) => _modules.First(m => m.NavigationModuleType == ModuleType);
	}

	public class NavigationModuleClass : NavigationModule
	{
		internal NavigationModuleClass(OlNavigationModuleType type) => NavigationModuleType = type;
		public OlNavigationModuleType NavigationModuleType { get; }
		public int Position { get; set; }
		public bool Visible { get; set; } = true;
	}

	public class SolutionsModuleClass : NavigationModuleClass, SolutionsModule
	{
		internal readonly List<MAPIFolder> Solutions = new List<MAPIFolder>();
		internal SolutionsModuleClass() : base(OlNavigationModuleType.olModuleSolutions) { }
		/// <summary>
		/// Scope is ignored and the folder is only recorded; Outlook uses Scope to decide whether
		/// the folder's subfolders are shown in the Solutions module.
		/// </summary>
		public void AddSolution(MAPIFolder Solution, int Scope) => Solutions.Add(Solution);
	}
}
