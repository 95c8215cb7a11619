// Stand-in for the Outlook object model: folders of the in-memory stores, their subfolders, user-defined fields,
// hidden storage items, views and MAPI properties. A deleted folder or item goes to its store's Deleted Items,
// and is removed for good when deleted there, as in Outlook.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	public class FolderClass : Folder
	{
		internal readonly List<FolderClass> Children = new List<FolderClass>();
		internal readonly List<ItemBase> ItemList = new List<ItemBase>();
		internal readonly List<ItemBase> Storage = new List<ItemBase>();
		internal readonly StoreClass Owner;
		internal FolderClass ParentFolder;
		private readonly ItemsClass _items;
		private string _name;

		internal FolderClass(StoreClass store, FolderClass parent, string name, OlItemType type)
		{
			Owner = store;
			ParentFolder = parent;
			_name = name;
			DefaultItemType = type;
			_items = new ItemsClass(this, null);
			Views = new ViewsClass(this);
			// Only the property whose DASL name ends with this tag is known, giving the parent
			// folder's EntryID as bytes (the root's own for a root); Outlook knows many more, and
			// here every other name that was not set throws.
			PropertyAccessor = new PropertyAccessorClass(n => n.EndsWith("0x0E090102", StringComparison.OrdinalIgnoreCase) ? PropertyAccessorClass.Bytes((ParentFolder ?? this).EntryID) : null);
		}

		public string AddressBookName { get; set; }
		internal ApplicationClass App => Owner.Session.App;
		public OlItemType DefaultItemType { get; }
		public string DefaultMessageClass => ItemBase.MessageClassOf(DefaultItemType);
		public string EntryID { get; } = ItemBase.NewId();
		public string FolderPath => (ParentFolder == null ? "\\\\" : ParentFolder.FolderPath + "\\") + Name;
		public Folders Folders => new FoldersClass(() => Children.Snapshot(), this);
		public string FullFolderPath => FolderPath;
		public Items Items => _items;
		public object Parent => (object)ParentFolder ?? Owner.Session;
		public PropertyAccessor PropertyAccessor { get; }
		public bool ShowAsOutlookAB { get; set; }
		public string StoreID => Owner.StoreID;
		public UserDefinedProperties UserDefinedProperties { get; } = new UserDefinedPropertiesClass();
		public Views Views { get; }
		/// <summary>
		/// Only kept; no page is shown for the folder, as Outlook would.
		/// </summary>
		public bool WebViewOn { get; set; }
		public string WebViewURL { get; set; }
		internal stdole.StdPicture Icon { get; private set; }

		public string Name
		{
			get => _name;
			set
			{
				if (ParentFolder != null && ParentFolder.Children.Snapshot().Any(f => f != this && Same(f.Name, value))) throw new COMException($"A folder '{value}' already exists.");
				_name = value;
			}
		}

		/// <summary>
		/// The picture is only kept; nothing is drawn in a folder list.
		/// </summary>
		public void SetCustomIcon(stdole.StdPicture Picture) => Icon = Picture;

		/// <summary>Moves the folder to Deleted Items; deleted there, it is gone.</summary>
		public void Delete()
		{
			var bin = Owner.Defaults[OlDefaultFolders.olFolderDeletedItems];
			if (ParentFolder == null || this == bin) throw new COMException($"The folder '{Name}' can't be deleted.");
			var gone = bin.Tree().Contains(this);
			lock (ParentFolder.Children) ParentFolder.Children.Remove(this);
			if (gone) return;
			ParentFolder = bin;
			lock (bin.Children) bin.Children.Add(this);
		}

		/// <summary>The hidden item with the subject; a new unsaved one if there is none.</summary>
		public StorageItem GetStorage(string StorageIdentifier, OlStorageIdentifierType StorageIdentifierType)
			=> (StorageItem)Storage.Snapshot().FirstOrDefault(i => i.Subject == StorageIdentifier) ?? new StorageItemClass { Folder = this, Subject = StorageIdentifier };

		public event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove;
		public event MAPIFolderEvents_12_BeforeFolderMoveEventHandler BeforeFolderMove;

		internal bool OnBeforeItemMove(object item, FolderClass moveTo)
		{
			var cancel = false;
			BeforeItemMove?.Invoke(item, moveTo, ref cancel);
			return !cancel;
		}

		internal IEnumerable<FolderClass> Tree() => new[] { this }.Concat(Children.Snapshot().SelectMany(c => c.Tree()));

		internal FolderClass AddFolder(string name, object type)
		{
			var folderType = type == null || type is System.Reflection.Missing ? DefaultItemType : ItemTypeOf((OlDefaultFolders)Convert.ToInt32(type));
			lock (Children)
			{
				if (Children.Any(f => Same(f.Name, name))) throw new COMException($"Cannot create the folder: '{name}' already exists.");
				var folder = new FolderClass(Owner, this, name, folderType);
				Children.Add(folder);
				return folder;
			}
		}

		internal void Add(ItemBase item)
		{
			if (item is StorageItem)
			{
				lock (Storage) Storage.Add(item);
				return;
			}
			var received = item is MailItem && Owner.Defaults.TryGetValue(OlDefaultFolders.olFolderInbox, out var inbox) && inbox == this && Owner == Owner.Session.StoreList[0];
			if (received)
			{
				item.Stamp(nameof(MailItem.ReceivedByName), Owner.Session.CurrentUser.Name);
				item.Stamp(nameof(MailItem.ReceivedTime), DateTime.Now);
			}
			lock (ItemList) ItemList.Add(item);
			if (received) App.OnNewMail(item.EntryID);
		}

		internal void Remove(ItemBase item)
		{
			lock (Storage) if (Storage.Remove(item)) return;
			lock (ItemList) ItemList.Remove(item);
		}

		private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

		private static OlItemType ItemTypeOf(OlDefaultFolders type)
		{
			switch (type)
			{
				case OlDefaultFolders.olFolderCalendar: return OlItemType.olAppointmentItem;
				case OlDefaultFolders.olFolderContacts: return OlItemType.olContactItem;
				case OlDefaultFolders.olFolderTasks: return OlItemType.olTaskItem;
				case OlDefaultFolders.olFolderNotes: return OlItemType.olNoteItem;
				default: return OlItemType.olMailItem;
			}
		}
	}

	public class FoldersClass : Folders
	{
		private readonly Func<IEnumerable<FolderClass>> _folders;
		private readonly FolderClass _owner;

		internal FoldersClass(Func<IEnumerable<FolderClass>> folders, FolderClass owner)
		{
			_folders = folders;
			_owner = owner;
		}

		public int Count => List.Count;

		/// <summary>By 1-based position or by name; a name no folder has throws.</summary>
		public MAPIFolder this[object Index] => Index is string name
			? List.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw NameSpaceClass.NotFound(name)
			: List[Convert.ToInt32(Index) - 1];

		/// <summary>Type is an OlDefaultFolders value; without one the folder holds the items of its parent's kind.</summary>
		public MAPIFolder Add(string Name, object Type = null) => (_owner ?? throw new COMException("Folders can't be added here.")).AddFolder(Name, Type);

		public IEnumerator GetEnumerator() => List.GetEnumerator();
		private List<FolderClass> List => _folders().ToList();
	}

	public class UserDefinedPropertiesClass : UserDefinedProperties
	{
		private readonly List<UserDefinedPropertyClass> _list = new List<UserDefinedPropertyClass>();

		/// <summary>
		/// Only Name is kept: Type, DisplayFormat and Formula are ignored, where Outlook stores the
		/// field's type, format and formula.
		/// </summary>
		public UserDefinedProperty Add(string Name, OlUserPropertyType Type, object DisplayFormat = null, object Formula = null)
		{
			lock (_list)
			{
				if (Find(Name) != null) throw new COMException($"The field '{Name}' already exists in the folder.");
				var property = new UserDefinedPropertyClass(Name);
				_list.Add(property);
				return property;
			}
		}

		public UserDefinedProperty Find(string Name) => _list.Snapshot().FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
		public IEnumerator GetEnumerator() => _list.Snapshot().GetEnumerator();
	}

	public class UserDefinedPropertyClass : UserDefinedProperty
	{
		internal UserDefinedPropertyClass(string name) => Name = name;
		public string Name { get; }
	}

	/// <summary>MAPI properties by DASL name: what was set, else what the owner knows; an unknown one throws.</summary>
	public class PropertyAccessorClass : PropertyAccessor
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly Func<string, object> _known;

		internal PropertyAccessorClass(Func<string, object> known) => _known = known;

		public dynamic GetProperty(string SchemaName)
		{
			lock (_values)
				if (_values.TryGetValue(SchemaName, out var value)) return value;
			return _known(SchemaName) ?? throw new COMException($"The property \"{SchemaName}\" is unknown or cannot be found.");
		}

		public void SetProperty(string SchemaName, object Value) { lock (_values) _values[SchemaName] = Value; }
		public object StringToBinary(string Value) => Bytes(Value);
		public string BinaryToString(object Value) => string.Concat(((byte[])Value).Select(b => b.ToString("X2")));

		internal static byte[] Bytes(string hex) => Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
	}

	internal static class ListExtensions
	{
		/// <summary>A copy taken under the list's lock, so callers enumerate while others change the list.</summary>
		public static List<T> Snapshot<T>(this List<T> list) { lock (list) return list.ToList(); }
	}
}
