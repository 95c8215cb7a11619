// Stand-in for Outlook Redemption (RDO), over the stores of the Outlook stand-in: a session takes Outlook's
// MAPIOBJECT, or logs on to the running profile of that name. Folders it adds, changes or deletes are Outlook's
// folders (a delete here is for good, with no Deleted Items); a folder's MAPITable answers
// "SELECT columns FROM Folder [WHERE filter]" over the folder's items, with Outlook's filter terms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;

namespace Redemption
{
	public enum rdoDefaultFolders { olFolderInbox = 6 }

	public static class RedemptionLoader
	{
		public static RDOSession new_RDOSession() => new RDOSession();
		public static SafeTaskItem new_SafeTaskItem() => new SafeTaskItem();
		public static SafeAppointmentItem new_SafeAppointmentItem() => new SafeAppointmentItem();
	}

	public class RDOSession
	{
		private NameSpaceClass _session;

		public bool LoggedOn => _session != null;

		public object MAPIOBJECT
		{
			get => _session;
			set => _session = (NameSpaceClass)value;
		}

		/// <summary>Logs on to the running Outlook profile of that name (the last one started when the name is empty).</summary>
		public void Logon(object ProfileName = null, object Password = null, object ShowDialog = null, object NewSession = null, object ParentWindowHandle = null, object NoMail = null)
		{
			lock (NameSpaceClass.Profiles)
				_session = NameSpaceClass.Profiles.LastOrDefault(p => !(ProfileName is string name) || name.Length == 0 || p.CurrentProfileName == name)
					?? throw new COMException($"No profile '{ProfileName}' is running.");
		}

		public void Logoff() => _session = null;

		public RDOStores Stores => new RDOStores(Session);
		public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType) => new RDOFolder((FolderClass)Session.GetDefaultFolder((OlDefaultFolders)FolderType));
		public RDOFolder GetFolderFromID(string EntryID, object StoreID = null) => new RDOFolder((FolderClass)Session.GetFolderFromID(EntryID, StoreID));
		public RDOMail GetMessageFromID(string EntryID, object StoreID = null) => new RDOMail(Session.FindItem(EntryID, StoreID) ?? throw NotFound(EntryID));

		private NameSpaceClass Session => _session ?? throw new COMException("The session is not logged on.");
		internal static COMException NotFound(string id) => new COMException($"MAPI_E_NOT_FOUND ({id})");
	}

	public class RDOStores
	{
		private readonly NameSpaceClass _session;
		internal RDOStores(NameSpaceClass session) => _session = session;
		public RDOStore GetStoreFromID(string StoreID) => new RDOStore(_session, (StoreClass)_session.GetStoreFromID(StoreID));
	}

	public class RDOStore
	{
		private readonly NameSpaceClass _session;
		private readonly StoreClass _store;

		internal RDOStore(NameSpaceClass session, StoreClass store)
		{
			_session = session;
			_store = store;
		}

		/// <summary>The profile's account, for the default store; other stores have none.</summary>
		public RDOAccount StoreAccount => _store == _session.DefaultStore ? new RDOAccount(_session.CurrentUser) : null;
		public RDOFolder GetFolderFromID(string EntryID) => new RDOFolder((FolderClass)_session.GetFolderFromID(EntryID, _store.StoreID));
		public RDOMail GetMessageFromID(string EntryID) => new RDOMail(_session.FindItem(EntryID, _store.StoreID) ?? throw RDOSession.NotFound(EntryID));
	}

	public class RDOAccount
	{
		internal RDOAccount(Recipient user) => CurrentUser = new RDOAddressEntry(user);
		public RDOAddressEntry CurrentUser { get; }
	}

	public class RDOAddressEntry
	{
		internal RDOAddressEntry(Recipient user)
		{
			Name = user.Name;
			SMTPAddress = user.Address;
		}

		public string Name { get; }
		public string SMTPAddress { get; }
	}

	public class RDOFolder
	{
		private readonly FolderClass _folder;
		internal RDOFolder(FolderClass folder)
		{
			_folder = folder;
			WebViewOn = folder.WebViewOn;
			WebViewURL = folder.WebViewURL;
		}

		public string EntryID => _folder.EntryID;
		public RDOFolders Folders => new RDOFolders(_folder);
		public RDOItems Items => new RDOItems(_folder);
		public RDOStore Store => new RDOStore(_folder.Owner.Session, _folder.Owner);
		public bool WebViewOn { get; set; }
		public string WebViewURL { get; set; }

		/// <summary>Writes the web view settings to the folder.</summary>
		public void Save()
		{
			_folder.WebViewURL = WebViewURL;
			_folder.WebViewOn = WebViewOn;
		}

		public void Delete()
		{
			var parent = _folder.ParentFolder ?? throw new COMException("A store's root folder can't be deleted.");
			lock (parent.Children) parent.Children.Remove(_folder);
		}
	}

	public class RDOFolders
	{
		private readonly FolderClass _folder;
		internal RDOFolders(FolderClass folder) => _folder = folder;
		public RDOFolder Add(string Name, object Type = null) => new RDOFolder((FolderClass)_folder.Folders.Add(Name, Type));
	}

	public class RDOItems
	{
		private readonly FolderClass _folder;
		internal RDOItems(FolderClass folder) => _folder = folder;
		public RDOMAPITable MAPITable => new RDOMAPITable(_folder);
	}

	public class RDOMAPITable
	{
		private static readonly Regex Select = new Regex(@"^\s*SELECT\s+(?<columns>.+?)\s+FROM\s+Folder(\s+WHERE\s+(?<where>.+))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private readonly FolderClass _folder;
		internal RDOMAPITable(FolderClass folder) => _folder = folder;

		/// <summary>The rows of the folder's items that match the WHERE filter, with the SELECTed columns.</summary>
		public RDORecordset ExecSQL(string SQL)
		{
			var query = Select.Match(SQL);
			if (!query.Success) throw new COMException($"Can't run \"{SQL}\".");
			var columns = query.Groups["columns"].Value.Split(',').Select(c => c.Trim().Trim('"', '[', ']')).ToList();
			var where = query.Groups["where"].Success ? query.Groups["where"].Value : null;
			var rows = _folder.ItemList.Snapshot().Where(i => where == null || ItemFilter.Matches(i, where))
				.Select(i => columns.ToDictionary(c => c, c => ItemFilter.Value(i, c, out var value) ? value : null)).ToList();
			return new RDORecordset(rows);
		}
	}

	/// <summary>Rows read one at a time: Fields[column].Value, MoveNext, EOF.</summary>
	public class RDORecordset
	{
		private readonly List<Dictionary<string, object>> _rows;
		private int _row;
		internal RDORecordset(List<Dictionary<string, object>> rows) => _rows = rows;
		public bool EOF => _row >= _rows.Count;
		public void MoveNext() => _row++;
		public RDOFields Fields => new RDOFields(_rows[_row]);
	}

	public class RDOFields
	{
		private readonly Dictionary<string, object> _row;
		internal RDOFields(Dictionary<string, object> row) => _row = row;
		public RDOField this[string Name] => new RDOField(_row[Name]);
	}

	public class RDOField
	{
		internal RDOField(object value) => Value = value;
		public object Value { get; }
	}

	public class RDOMail
	{
		private readonly ItemBase _item;
		internal RDOMail(ItemBase item) => _item = item;

		/// <summary>Deletes the item for good, whatever the flags.</summary>
		public void Delete(object DeleteFlags = null) => _item.Destroy();
	}

	/// <summary>Reads an Outlook item's body as HTML without Outlook's security prompt.</summary>
	public class SafeTaskItem
	{
		public object Item { get; set; }
		public string HTMLBody => ItemBase.HtmlOf(Item);
	}

	public class SafeAppointmentItem
	{
		public object Item { get; set; }
		public string HTMLBody => ItemBase.HtmlOf(Item);
	}
}
