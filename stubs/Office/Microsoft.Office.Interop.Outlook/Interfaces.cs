// Stand-in for the Outlook object model: the interfaces the project types its code with, in Outlook's shape
// (an interface per object, events on separate event interfaces). The *Class types implement them in memory.
using System.Collections;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// Links the object model together: the Application hands out the NameSpace, Explorers and
	/// Inspectors; the NameSpace leads to Stores and Folders; a folder leads to its Items, Views,
	/// UserDefinedProperties and PropertyAccessor; a view leads to its ViewFields and OrderFields;
	/// the delegates give the event signatures, and ref bool Cancel lets a handler stop the action.
	/// </summary>
	public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
	public delegate void ApplicationEvents_11_NewMailExEventHandler(string EntryIDCollection);
	public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
	public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
	public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
	public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
	public delegate void ExplorerEvents_10_CloseEventHandler();
	public delegate void InspectorEvents_10_CloseEventHandler();
	public delegate void MAPIFolderEvents_12_BeforeItemMoveEventHandler(object Item, MAPIFolder MoveTo, ref bool Cancel);
	public delegate void MAPIFolderEvents_12_BeforeFolderMoveEventHandler(MAPIFolder MoveTo, ref bool Cancel);
	public delegate void NavigationPaneEvents_12_ModuleSwitchEventHandler(NavigationModule CurrentModule);

	public interface ApplicationEvents_11_Event
	{
		event ApplicationEvents_11_ItemSendEventHandler ItemSend;
		event ApplicationEvents_11_NewMailExEventHandler NewMailEx;
	}

	public interface _Application
	{
		NameSpace Session { get; }
		string Version { get; }
		Explorers Explorers { get; }
		Inspectors Inspectors { get; }
		Explorer ActiveExplorer();
		object CreateItem(OlItemType ItemType);
		NameSpace GetNamespace(string Type);
		void Quit();
	}

	public interface Application : _Application, ApplicationEvents_11_Event { }

	public interface _NameSpace
	{
		OlObjectClass Class { get; }
		string CurrentProfileName { get; }
		Store DefaultStore { get; }
		Folders Folders { get; }
		object MAPIOBJECT { get; }
		Stores Stores { get; }
		void AddStore(object Store);
		void RemoveStore(MAPIFolder Folder);
		MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
		MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null);
		object GetItemFromID(string EntryIDItem, object EntryIDStore = null);
		Store GetStoreFromID(string ID);
	}

	public interface NameSpace : _NameSpace { }

	public interface Stores : IEnumerable
	{
		int Count { get; }
		Store this[object Index] { get; }
	}

	public interface _Store
	{
		string DisplayName { get; }
		OlExchangeStoreType ExchangeStoreType { get; }
		string FilePath { get; }
		bool IsCachedExchange { get; }
		bool IsConversationEnabled { get; }
		bool IsDataFileStore { get; }
		bool IsOpen { get; }
		NameSpace Session { get; }
		string StoreID { get; }
		MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
		MAPIFolder GetRootFolder();
	}

	public interface Store : _Store { }

	public interface Explorers : IEnumerable
	{
		int Count { get; }
		Explorer Add(object Folder);
		event ExplorersEvents_NewExplorerEventHandler NewExplorer;
	}

	public interface ExplorerEvents_10_Event
	{
		event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
		event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
		event ExplorerEvents_10_CloseEventHandler Close;
	}

	public interface _Explorer
	{
		Application Application { get; }
		CommandBars CommandBars { get; }
		MAPIFolder CurrentFolder { get; }
		int Height { get; }
		int Left { get; }
		NavigationPane NavigationPane { get; }
		Selection Selection { get; }
		int Top { get; }
		int Width { get; }
		void AddToSelection(object Item);
		void Close();
		void SelectFolder(MAPIFolder Folder);
	}

	public interface Explorer : _Explorer, ExplorerEvents_10_Event { }

	public interface Inspectors : IEnumerable
	{
		event InspectorsEvents_NewInspectorEventHandler NewInspector;
	}

	public interface InspectorEvents_10_Event
	{
		event InspectorEvents_10_CloseEventHandler Close;
	}

	public interface _Inspector
	{
		object CurrentItem { get; }
		void Close(OlInspectorClose SaveMode);
		void Display(object Modal = null);
	}

	public interface Inspector : _Inspector, InspectorEvents_10_Event { }

	public interface Selection : IEnumerable
	{
		int Count { get; }
	}

	public interface NavigationPane
	{
		NavigationModule CurrentModule { get; set; }
		NavigationModules Modules { get; }
	}

	public interface NavigationPaneEvents_12_Event
	{
		event NavigationPaneEvents_12_ModuleSwitchEventHandler ModuleSwitch;
	}

	public interface NavigationModules
	{
		NavigationModule GetNavigationModule(OlNavigationModuleType ModuleType);
	}

	public interface NavigationModule
	{
		OlNavigationModuleType NavigationModuleType { get; }
		int Position { get; set; }
		bool Visible { get; set; }
	}

	public interface SolutionsModule : NavigationModule
	{
		void AddSolution(MAPIFolder Solution, int Scope);
	}

	public interface MAPIFolder
	{
		string AddressBookName { get; set; }
		OlItemType DefaultItemType { get; }
		string DefaultMessageClass { get; }
		string EntryID { get; }
		string FolderPath { get; }
		Folders Folders { get; }
		string FullFolderPath { get; }
		Items Items { get; }
		string Name { get; set; }
		object Parent { get; }
		PropertyAccessor PropertyAccessor { get; }
		bool ShowAsOutlookAB { get; set; }
		string StoreID { get; }
		UserDefinedProperties UserDefinedProperties { get; }
		Views Views { get; }
		string WebViewURL { get; set; }
		void Delete();
		StorageItem GetStorage(string StorageIdentifier, OlStorageIdentifierType StorageIdentifierType);
		void SetCustomIcon(stdole.StdPicture Picture);
	}

	public interface MAPIFolderEvents_12_Event
	{
		event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove;
		/// <summary>A folder of this stand-in is never moved, so this is never raised.</summary>
		event MAPIFolderEvents_12_BeforeFolderMoveEventHandler BeforeFolderMove;
	}

	public interface Folder : MAPIFolder, MAPIFolderEvents_12_Event { }

	public interface Folders : IEnumerable
	{
		int Count { get; }
		MAPIFolder this[object Index] { get; }
		MAPIFolder Add(string Name, object Type = null);
	}

	public interface _Items : IEnumerable
	{
		int Count { get; }
		dynamic Add(object Type = null);
		Items Restrict(string Filter);
	}

	/// <summary>
	/// Declares no events in this stub, unlike Outlook's ItemsEvents_Event, which has ItemAdd,
	/// ItemChange and ItemRemove.
	/// </summary>
	public interface ItemsEvents_Event { }

	public interface Items : _Items, ItemsEvents_Event { }

	public interface UserDefinedProperties : IEnumerable
	{
		UserDefinedProperty Add(string Name, OlUserPropertyType Type, object DisplayFormat = null, object Formula = null);
		UserDefinedProperty Find(string Name);
	}

	public interface UserDefinedProperty
	{
		string Name { get; }
	}

	public interface PropertyAccessor
	{
		string BinaryToString(object Value);
		dynamic GetProperty(string SchemaName);
		void SetProperty(string SchemaName, object Value);
		object StringToBinary(string Value);
	}

	public interface Views : IEnumerable
	{
		View this[object Index] { get; }
		View Add(string Name, OlViewType ViewType, OlViewSaveOption SaveOption = OlViewSaveOption.olViewSaveOptionThisFolderEveryone);
	}

	public interface View
	{
		Application Application { get; }
		string Filter { get; set; }
		string Name { get; }
		string XML { get; set; }
		void Apply();
		void Delete();
		void Save();
	}

	public interface _TableView : View
	{
		OrderFields GroupByFields { get; }
		bool ShowNewItemRow { get; set; }
		bool ShowReadingPane { get; set; }
		OrderFields SortFields { get; }
		ViewFields ViewFields { get; }
	}

	public interface TableView : _TableView { }

	public interface ViewFields : IEnumerable
	{
		int Count { get; }
		ViewField Add(string PropertyName);
		ViewField Insert(string PropertyName, object Index);
		void Remove(object Index);
	}

	public interface ViewField
	{
		ColumnFormat ColumnFormat { get; }
	}

	public interface ColumnFormat
	{
		int FieldFormat { get; set; }
		int Width { get; set; }
	}

	public interface OrderFields : IEnumerable
	{
		void Add(string PropertyName, bool IsDescending = false);
		void RemoveAll();
	}
}
