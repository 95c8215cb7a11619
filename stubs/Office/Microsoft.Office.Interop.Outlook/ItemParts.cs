// Stand-in for the Outlook object model: what an item holds besides its fields. User properties keep a value of
// their type (set values are converted to it, as Outlook does; a new one holds the type's empty value) and
// register the field on the folder unless told not to. Attachments hold the bytes of the file they were made
// from. Recipients resolve when they have an e-mail address; they are not Exchange users.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
	public class UserPropertiesClass : UserProperties
	{
		private readonly ItemBase _item;
		private readonly List<UserPropertyClass> _list = new List<UserPropertyClass>();

		internal UserPropertiesClass(ItemBase item) => _item = item;

		public IEnumerator GetEnumerator() => _list.Snapshot().GetEnumerator();
		public UserProperty Find(string Name, object Custom = null) => _list.Snapshot().FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));

		/// <summary>AddToFolderFields (true unless false is passed) also defines the field on the item's folder.</summary>
		public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
		{
			var property = new UserPropertyClass(_item, this, Name, Type);
			lock (_list)
			{
				if (_list.Any(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase))) throw new COMException($"The property '{Name}' already exists.");
				_list.Add(property);
			}
			var folderFields = _item.Folder?.UserDefinedProperties;
			if (!(AddToFolderFields is bool add && !add) && folderFields != null && folderFields.Find(Name) == null)
				folderFields.Add(Name, Type, DisplayFormat);
			return property;
		}

		internal void Remove(UserPropertyClass property) { lock (_list) _list.Remove(property); }
	}

	public class UserPropertyClass : UserProperty
	{
		private readonly ItemBase _item;
		private readonly UserPropertiesClass _owner;
		private object _value;

		internal UserPropertyClass(ItemBase item, UserPropertiesClass owner, string name, OlUserPropertyType type)
		{
			_item = item;
			_owner = owner;
			Name = name;
			Type = type;
			_value = Convert(null);
		}

		internal string Name { get; }
		public OlUserPropertyType Type { get; }

		public dynamic Value
		{
			get => _value;
			set
			{
				_value = Convert(value);
				_item.OnCustomPropertyChange(Name);
			}
		}

		public void Delete() => _owner.Remove(this);

		private object Convert(object value)
		{
			var empty = value == null || value is System.Reflection.Missing || value is string text && text.Length == 0 && Type != OlUserPropertyType.olText;
			try
			{
				switch (Type)
				{
					case OlUserPropertyType.olText: return empty ? "" : System.Convert.ToString(value, CultureInfo.CurrentCulture);
					case OlUserPropertyType.olNumber: return empty ? 0d : System.Convert.ToDouble(value, CultureInfo.CurrentCulture);
					case OlUserPropertyType.olInteger: return empty ? 0 : System.Convert.ToInt32(value, CultureInfo.CurrentCulture);
					case OlUserPropertyType.olYesNo: return !empty && System.Convert.ToBoolean(value, CultureInfo.CurrentCulture);
					case OlUserPropertyType.olDateTime: return empty ? ItemBase.None : System.Convert.ToDateTime(value, CultureInfo.CurrentCulture);
					default: return value;
				}
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
			{
				throw new COMException($"Type mismatch: '{value}' can't be a {Type} value of '{Name}'.", e);
			}
		}
	}

	public class AttachmentsClass : Attachments
	{
		private readonly ItemBase _item;
		private readonly List<AttachmentClass> _list = new List<AttachmentClass>();

		internal AttachmentsClass(ItemBase item) => _item = item;

		public int Count => _list.Count;
		public IEnumerator GetEnumerator() => _list.Snapshot().GetEnumerator();

		/// <summary>Source is a file path (its bytes are read now) or an item (attached as an embedded item).</summary>
		public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
		{
			AttachmentClass attachment;
			if (Source is ItemBase item)
				attachment = new AttachmentClass(_item, (item.Subject ?? "Untitled") + ".msg", Encoding.UTF8.GetBytes(item.Subject + Environment.NewLine + item.Body), OlAttachmentType.olEmbeddeditem);
			else if (File.Exists((string)Source))
				attachment = new AttachmentClass(_item, Path.GetFileName((string)Source), File.ReadAllBytes((string)Source), OlAttachmentType.olByValue);
			else throw new COMException($"Cannot find this file: '{Source}'.");
			if (DisplayName is string name) attachment.DisplayName = name;
			lock (_list) _list.Add(attachment);
			return attachment;
		}
	}

	public class AttachmentClass : Attachment
	{
		private readonly ItemBase _item;
		private readonly byte[] _bytes;

		internal AttachmentClass(ItemBase item, string fileName, byte[] bytes, OlAttachmentType type)
		{
			_item = item;
			FileName = fileName;
			DisplayName = fileName;
			_bytes = bytes;
			Type = type;
			PropertyAccessor = new PropertyAccessorClass(Known);
		}

		public string DisplayName { get; internal set; }
		public string FileName { get; }
		public dynamic Parent => _item;
		public PropertyAccessor PropertyAccessor { get; }
		public int Size => _bytes.Length;
		public OlAttachmentType Type { get; }
		public void SaveAsFile(string Path) => File.WriteAllBytes(Path, _bytes);

		/// <summary>Attach method (1 by value, 5 embedded item), no flags, no content id or location: a plain attachment.</summary>
		private object Known(string name)
		{
			if (name.EndsWith("0x37050003", StringComparison.OrdinalIgnoreCase)) return Type == OlAttachmentType.olEmbeddeditem ? 5 : 1;
			if (name.EndsWith("0x37140003", StringComparison.OrdinalIgnoreCase)) return 0;
			if (name.EndsWith("0x3712001E", StringComparison.OrdinalIgnoreCase) || name.EndsWith("0x3713001E", StringComparison.OrdinalIgnoreCase)) return "";
			return null;
		}
	}

	public class RecipientsClass : Recipients
	{
		private readonly List<Recipient> _list = new List<Recipient>();
		public int Count => _list.Count;
		public Recipient this[object Index] => _list.Snapshot()[Convert.ToInt32(Index) - 1];
		public IEnumerator GetEnumerator() => _list.Snapshot().GetEnumerator();

		/// <summary>"Name &lt;address&gt;", an address, or a name (which does not resolve).</summary>
		public Recipient Add(string Name)
		{
			var match = Regex.Match(Name, @"^(?<name>.*?)\s*<(?<address>[^>]+)>$");
			var recipient = match.Success ? new RecipientClass(match.Groups["name"].Value, match.Groups["address"].Value)
				: new RecipientClass(Name, Name.Contains("@") ? Name : null);
			lock (_list) _list.Add(recipient);
			return recipient;
		}
	}

	public class RecipientClass : Recipient
	{
		internal RecipientClass(string name, string address)
		{
			Name = name;
			Address = address;
		}

		public string Address { get; }
		public AddressEntry AddressEntry => new AddressEntryClass(Address);
		public OlResponseStatus MeetingResponseStatus => OlResponseStatus.olResponseNone;
		public string Name { get; }
		public bool Resolved { get; private set; }
		public bool Resolve() => Resolved = Address != null;
	}

	public class AddressEntryClass : AddressEntry
	{
		internal AddressEntryClass(string address)
		{
			Address = address;
			PropertyAccessor = new PropertyAccessorClass(n => n.EndsWith("0x39FE001E", StringComparison.OrdinalIgnoreCase) ? Address : null);
		}

		public string Address { get; }
		public OlAddressEntryUserType AddressEntryUserType => OlAddressEntryUserType.olSmtpAddressEntry;
		public PropertyAccessor PropertyAccessor { get; }
		public ExchangeUser GetExchangeUser() => null;
	}

	/// <summary>
	/// The mails of the item's store on the same topic (the subject without "RE:"/"FW:"), oldest first: the root
	/// items are those without such a prefix, an item's children the mails after it.
	/// </summary>
	public class ConversationClass : Conversation
	{
		private readonly MailItemClass _mail;
		internal ConversationClass(MailItemClass mail) => _mail = mail;

		public Table GetTable() => new TableClass(Mails);
		public SimpleItems GetRootItems() => new SimpleItemsClass(Mails.Where(m => Topic(m.Subject) == (m.Subject ?? "")));
		public SimpleItems GetChildren(object Item) => new SimpleItemsClass(Mails.SkipWhile(m => m != Item).Skip(1));

		private List<ItemBase> Mails => _mail.Folder.Owner.Root.Tree().SelectMany(f => f.ItemList.Snapshot())
			.Where(i => i is MailItem && Topic(i.Subject) == Topic(_mail.Subject)).OrderBy(i => i.LastModificationTime).ToList();

		private static string Topic(string subject) => Regex.Replace(subject ?? "", @"^\s*((re|fw|fwd)\s*:\s*)*", "", RegexOptions.IgnoreCase);
	}

	public class SimpleItemsClass : SimpleItems
	{
		private readonly List<ItemBase> _items;
		internal SimpleItemsClass(IEnumerable<ItemBase> items) => _items = items.ToList();
		public IEnumerator GetEnumerator() => _items.GetEnumerator();
	}

	/// <summary>A row per item; a column is a field read as in a filter.</summary>
	public class TableClass : Table, Columns
	{
		private readonly List<ItemBase> _rows;
		private int _next;

		internal TableClass(List<ItemBase> rows) => _rows = rows;

		public Columns Columns => this;
		public bool EndOfTable => _next >= _rows.Count;
		public int GetRowCount() => _rows.Count;
		public void MoveToStart() => _next = 0;

		public Row GetNextRow() => new RowClass(_rows[_next++]);

		/// <summary>Every field can be read, so adding a column changes nothing.</summary>
		public void Add(string Name) { }
	}

	public class RowClass : Row
	{
		private readonly ItemBase _item;
		internal RowClass(ItemBase item) => _item = item;
		public object this[object Index] => ItemFilter.Value(_item, (string)Index, out var value) ? value : null;
	}
}
