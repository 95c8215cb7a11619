// Stand-in for the Outlook object model: the items. An item keeps what is set on it (a change raises
// PropertyChange, a user property change CustomPropertyChange); Save (after the Write event) puts it in its
// folder with a new EntryID, or tells the folder it changed. Delete and Move go through the folder's
// BeforeItemMove. Dates never set read as 4501-01-01, Outlook's "none".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// Keeps each item's properties in one locked dictionary keyed by the calling property's name,
	/// so most typed properties are a one-line Get or Set. Saving, deleting, moving, display and
	/// closing go through the owning folder, the application's inspectors and the item's own
	/// events. Create picks the concrete class from the item type and seeds MessageClass.
	/// </summary>
	public abstract class ItemBase : OutlookItem, ItemEvents_10_Event
	{
		internal static readonly DateTime None = new DateTime(4501, 1, 1);
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		internal FolderClass Folder;

		protected ItemBase()
		{
			UserProperties = new UserPropertiesClass(this);
			Attachments = new AttachmentsClass(this);
		}

		internal static string NewId() => Guid.NewGuid().ToString("N").ToUpperInvariant();

		internal static ItemBase Create(OlItemType type, string messageClass, FolderClass folder)
		{
			ItemBase item;
			switch (type)
			{
				case OlItemType.olAppointmentItem: item = new AppointmentItemClass(); break;
				case OlItemType.olContactItem: item = new ContactItemClass(); break;
				case OlItemType.olTaskItem: item = new TaskItemClass(); break;
				case OlItemType.olNoteItem: item = new NoteItemClass(); break;
				case OlItemType.olPostItem: item = new PostItemClass(); break;
				case OlItemType.olMailItem: item = new MailItemClass(); break;
				// Throws for every other type, including distribution lists and journal entries,
				// which Outlook's CreateItem does create.
				default: throw new COMException($"Items of type {type} can't be created here.");
			}
			item.Folder = folder;
			item._values[nameof(MessageClass)] = messageClass ?? MessageClassOf(type);
			return item;
		}

		internal static string MessageClassOf(OlItemType type)
			=> new[] { "IPM.Note", "IPM.Appointment", "IPM.Contact", "IPM.Task", "IPM.Activity", "IPM.StickyNote", "IPM.Post" }[(int)type];

		/// <summary>IPM.Task.Custom is a task, and so on; an unknown class is a mail.</summary>
		internal static OlItemType ItemTypeOf(string messageClass)
		{
			var index = Enumerable.Range(0, 7).FirstOrDefault(i => messageClass.StartsWith(MessageClassOf((OlItemType)i), StringComparison.OrdinalIgnoreCase)
				&& (messageClass.Length == MessageClassOf((OlItemType)i).Length || messageClass[MessageClassOf((OlItemType)i).Length] == '.'));
			return (OlItemType)index;
		}

		protected T Get<T>([CallerMemberName] string name = null)
		{
			lock (_values)
				return _values.TryGetValue(name, out var value) ? (T)value : typeof(T) == typeof(DateTime) ? (T)(object)None : default(T);
		}

		protected void Set<T>(T value, [CallerMemberName] string name = null)
		{
			lock (_values)
			{
				if (_values.TryGetValue(name, out var old) && Equals(old, value)) return;
				_values[name] = value;
			}
			Saved = false;
			PropertyChange?.Invoke(name);
		}

		/// <summary>Sets what Outlook itself fills in, without a change notice.</summary>
		internal void Stamp(string name, object value)
		{
			lock (_values) _values[name] = value;
		}

		internal void OnCustomPropertyChange(string name)
		{
			Saved = false;
			CustomPropertyChange?.Invoke(name);
		}

		internal ApplicationClass App => Folder?.App;
		public Attachments Attachments { get; }
		public virtual string Body { get => Get<string>(); set => Set(value); }
		public string Categories { get => Get<string>(); set => Set(value); }
		public string Companies { get => Get<string>(); set => Set(value); }
		public string EntryID { get; private set; }
		public OlImportance Importance { get => Get<OlImportance?>() ?? OlImportance.olImportanceNormal; set => Set<OlImportance?>(value); }
		public DateTime LastModificationTime { get; private set; } = None;
		public string MessageClass { get => Get<string>(); set => Set(value); }
		public dynamic Parent => Folder;
		public bool Saved { get; private set; }
		public OlSensitivity Sensitivity { get => Get<OlSensitivity>(); set => Set(value); }
		public string Subject { get => Get<string>(); set => Set(value); }
		public bool UnRead { get => Get<bool>(); set => Set(value); }
		public UserProperties UserProperties { get; }

		/// <summary>0 until the item is saved, then the size of what it holds.</summary>
		public int Size
		{
			// The size is an estimate from text lengths: 200 per item, 20 per user property, each
			// value's characters and the attachment sizes. It is not the byte size Outlook reports
			// from the store, so it won't match real values.
			get
			{
				if (EntryID == null) return 0;
				lock (_values)
					return 200 + _values.Values.Sum(v => Convert.ToString(v)?.Length ?? 0) + UserProperties.Cast<UserProperty>().Sum(p => 20 + (Convert.ToString(p.Value)?.Length ?? 0))
						+ Attachments.Cast<Attachment>().Sum(a => a.Size);
			}
		}

		public void Save()
		{
			if (EntryID != null && !Stored) throw new COMException("The item has been moved or deleted.");
			var cancel = false;
			Write?.Invoke(ref cancel);
			if (cancel) return;
			LastModificationTime = DateTime.Now;
			Saved = true;
			if (EntryID != null) return;
			EntryID = NewId();
			Folder.Add(this);
		}

		/// <summary>Moves the item to Deleted Items (deleted there, it is gone); BeforeDelete or the folder's BeforeItemMove can cancel.</summary>
		public void Delete()
		{
			if (!Stored) throw new COMException("The item has been moved or deleted.");
			var cancel = false;
			BeforeDelete?.Invoke(this, ref cancel);
			var bin = Folder.Owner.Defaults[OlDefaultFolders.olFolderDeletedItems];
			var gone = Folder == bin;
			if (cancel || !Folder.OnBeforeItemMove(this, gone ? null : bin)) return;
			if (gone) Destroy();
			else
			{
				Folder.Remove(this);
				Place(bin);
			}
		}

		/// <summary>An unsaved item is saved into the folder.</summary>
		public dynamic Move(MAPIFolder DestFldr)
		{
			var target = (FolderClass)DestFldr;
			if (EntryID == null)
			{
				Folder = target;
				Save();
				return this;
			}
			if (!Stored) throw new COMException("The item has been moved or deleted.");
			if (!Folder.OnBeforeItemMove(this, target)) throw new COMException("The move was cancelled.");
			Folder.Remove(this);
			Place(target);
			// Returns this same object with its EntryID kept, while Outlook's Move returns the
			// moved item, whose EntryID can differ.
			return this;
		}

		public void Display(object Modal = null)
		{
			var cancel = false;
			Open?.Invoke(ref cancel);
			if (!cancel) ((InspectorsClass)App.Inspectors).Open(this).Display(Modal);
		}

		public void Close(OlInspectorClose SaveMode)
		{
			var inspector = App.InspectorList.Snapshot().FirstOrDefault(i => i.CurrentItem == this);
			if (inspector != null) inspector.Close(SaveMode);
			else if (OnClose() && SaveMode == OlInspectorClose.olSave) Save();
		}

		/// <summary>Writes the item as text: its subject, body and user properties (olHTML writes the HTML body).</summary>
		public void SaveAs(string Path, object Type = null)
		{
			// Every type but olHTML, olMSG included, writes this plain text here, whereas Outlook
			// writes the format asked for.
			var html = Type is OlSaveAsType type && type == OlSaveAsType.olHTML;
			var lines = new[] { "Subject: " + Subject }.Concat(UserProperties.Cast<UserPropertyClass>().Select(p => $"{p.Name}: {p.Value}"));
			File.WriteAllText(Path, html ? HtmlOf(this) : string.Join(Environment.NewLine, lines) + Environment.NewLine + Environment.NewLine + Body);
		}

		internal virtual string HtmlBody => "<html><body>" + System.Net.WebUtility.HtmlEncode(Body ?? "").Replace("\n", "<br>") + "</body></html>";

		internal static string HtmlOf(object item) => item is ItemBase i ? i.HtmlBody : null;

		internal static string TextOf(string html) => html == null ? null : System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", ""));

		internal bool OnClose()
		{
			var cancel = false;
			CloseEvent?.Invoke(ref cancel);
			return !cancel;
		}

		/// <summary>Removes the item from its folder for good.</summary>
		internal void Destroy()
		{
			Folder.Remove(this);
			Unload?.Invoke();
		}

		internal bool Stored => Folder != null && (Folder.ItemList.Snapshot().Contains(this) || Folder.Storage.Snapshot().Contains(this));

		private void Place(FolderClass folder)
		{
			Folder = folder;
			folder.Add(this);
		}

		public event ItemEvents_10_OpenEventHandler Open;
		private event ItemEvents_10_CloseEventHandler CloseEvent;
		event ItemEvents_10_CloseEventHandler ItemEvents_10_Event.Close { add => CloseEvent += value; remove => CloseEvent -= value; }
		public event ItemEvents_10_WriteEventHandler Write;
		public event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;
		public event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
		public event ItemEvents_10_CustomPropertyChangeEventHandler CustomPropertyChange;
		public event ItemEvents_10_UnloadEventHandler Unload;
	}

	public class TaskItemClass : ItemBase, TaskItem
	{
		public int ActualWork { get => Get<int>(); set => Set(value); }
		public string ContactNames { get => Get<string>(); set => Set(value); }
		public DateTime DateCompleted { get => Get<DateTime>(); set => Set(value); }
		public DateTime DueDate { get => Get<DateTime>(); set => Set(value); }
		public string Owner { get => Get<string>(); set => Set(value); }
		public int PercentComplete { get => Get<int>(); set => Set(value); }
		public Recipients Recipients { get; } = new RecipientsClass();
		public Account SendUsingAccount => null;
		public DateTime StartDate { get => Get<DateTime>(); set => Set(value); }
		public OlTaskStatus Status { get => Get<OlTaskStatus>(); set => Set(value); }
		public int TotalWork { get => Get<int>(); set => Set(value); }

		/// <summary>True when the status is complete; setting it sets the status.</summary>
		public bool Complete
		{
			get => Status == OlTaskStatus.olTaskComplete;
			set => Status = value ? OlTaskStatus.olTaskComplete : Complete ? OlTaskStatus.olTaskNotStarted : Status;
		}
	}

	/// <summary>A mail; one that lands in the profile's Inbox is received (ReceivedByName, ReceivedTime) and raises NewMailEx.</summary>
	public class MailItemClass : ItemBase, MailItem
	{
		public OlBodyFormat BodyFormat => Get<string>(nameof(HTMLBody)) != null ? OlBodyFormat.olFormatHTML : OlBodyFormat.olFormatPlain;
		/// <summary>
		/// Fixed here, so a mail is never flagged as a task and TaskDueDate and TaskStartDate
		/// always read as the none date; in Outlook these follow the flag.
		/// </summary>
		public bool IsMarkedAsTask => false;
		public string ReceivedByName => Get<string>();
		public DateTime ReceivedTime => Get<DateTime>();
		public Recipients Recipients { get; } = new RecipientsClass();
		/// <summary>
		/// Built anew from Body on each read as a minimal RTF byte array; Outlook keeps the item's
		/// own RTF and lets it be set.
		/// </summary>
		public dynamic RTFBody => System.Text.Encoding.UTF8.GetBytes(@"{\rtf1\ansi " + Regex.Replace(Body ?? "", @"[\\{}]", @"\$0").Replace("\n", @"\par ") + "}");
		public AddressEntry Sender => SenderEmailAddress == null ? null : new AddressEntryClass(SenderEmailAddress);
		public string SenderEmailAddress => Get<string>();
		public string SenderName => Get<string>();
		public DateTime TaskDueDate => ItemBase.None;
		public DateTime TaskStartDate => ItemBase.None;
		public Conversation GetConversation() => new ConversationClass(this);

		/// <summary>Setting one body replaces the other; the one not set is made from it.</summary>
		public override string Body { get => Get<string>() ?? TextOf(Get<string>(nameof(HTMLBody))); set { Set<string>(null, nameof(HTMLBody)); Set(value); } }
		public string HTMLBody { get => Get<string>() ?? base.HtmlBody; set { Set<string>(null, nameof(Body)); Set(value); } }
		internal override string HtmlBody => HTMLBody;

		/// <summary>Sends the mail (after the application's ItemSend): it is then from the current user, in Sent Items.</summary>
		public void Send()
		{
			var session = (NameSpaceClass)App.Session;
			if (!App.OnItemSend(this)) return;
			Stamp(nameof(SenderName), session.CurrentUser.Name);
			Stamp(nameof(SenderEmailAddress), session.CurrentUser.Address);
			Move(session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail));
		}
	}

	public class AppointmentItemClass : ItemBase, AppointmentItem
	{
		public bool AllDayEvent { get => Get<bool>(); set => Set(value); }
		public DateTime End { get => Get<DateTime>(); set => Set(value); }
		/// <summary>
		/// Reuses EntryID, so it is null until saved; Outlook's GlobalAppointmentID is its own ID,
		/// distinct from EntryID.
		/// </summary>
		public string GlobalAppointmentID => EntryID;
		public string Location { get => Get<string>(); set => Set(value); }
		public OlMeetingStatus MeetingStatus { get => Get<OlMeetingStatus>(); set => Set(value); }
		public string OptionalAttendees { get => Get<string>(); set => Set(value); }
		public string Organizer => ((NameSpaceClass)App?.Session)?.CurrentUser.Name;
		public Recipients Recipients { get; } = new RecipientsClass();
		/// <summary>
		/// Always not recurring, as the stub has no recurrence; Outlook reports the actual state.
		/// </summary>
		public OlRecurrenceState RecurrenceState => OlRecurrenceState.olApptNotRecurring;
		public string RequiredAttendees { get => Get<string>(); set => Set(value); }
		public OlResponseStatus ResponseStatus => MeetingStatus == OlMeetingStatus.olNonMeeting ? OlResponseStatus.olResponseNone : OlResponseStatus.olResponseOrganized;
		public Account SendUsingAccount => null;
		public DateTime Start { get => Get<DateTime>(); set => Set(value); }

		/// <summary>Minutes from Start to End; setting it moves End.</summary>
		public int Duration { get => (int)(End - Start).TotalMinutes; set => End = Start.AddMinutes(value); }
	}

	public class ContactItemClass : ItemBase, ContactItem
	{
		public string Business2TelephoneNumber { get => Get<string>(); set => Set(value); }
		public string BusinessAddressCity { get => Get<string>(); set => Set(value); }
		public string BusinessAddressCountry { get => Get<string>(); set => Set(value); }
		public string BusinessAddressPostalCode { get => Get<string>(); set => Set(value); }
		public string BusinessAddressState { get => Get<string>(); set => Set(value); }
		public string BusinessFaxNumber { get => Get<string>(); set => Set(value); }
		public string BusinessTelephoneNumber { get => Get<string>(); set => Set(value); }
		public string CompanyName { get => Get<string>(); set => Set(value); }
		public string CustomerID { get => Get<string>(); set => Set(value); }
		public string Email1Address { get => Get<string>(); set => Set(value); }
		public string Email1DisplayName { get => Get<string>(); set => Set(value); }
		public string FullName { get => Get<string>(); set => Set(value); }
		public string JobTitle { get => Get<string>(); set => Set(value); }
		public string OtherAddress { get => Get<string>(); set => Set(value); }
		public bool HasPicture => Get<byte[]>("Picture") != null;
		public void AddPicture(string Path) => Set(File.ReadAllBytes(Path), "Picture");
		public void AddBusinessCardLogoPicture(string Path) => Set(File.ReadAllBytes(Path), "Logo");
		public void RemovePicture() => Set<byte[]>(null, "Picture");
	}

	/// <summary>A post; Post saves it into its folder, as a posted message is kept there.</summary>
	public class PostItemClass : ItemBase, PostItem
	{
		public OlBodyFormat BodyFormat { get => Get<OlBodyFormat>(); set => Set(value); }
		public string TaskSubject { get => Get<string>(); set => Set(value); }
		public override string Body { get => Get<string>() ?? TextOf(Get<string>(nameof(HTMLBody))); set { Set<string>(null, nameof(HTMLBody)); Set(value); } }
		public string HTMLBody { get => Get<string>() ?? base.HtmlBody; set { Set<string>(null, nameof(Body)); Set(value); } }
		internal override string HtmlBody => HTMLBody;
		public void Post() => Save();
	}

	public class NoteItemClass : ItemBase, NoteItem { }

	/// <summary>A hidden item of a folder: GetStorage finds it, Items does not list it.</summary>
	public class StorageItemClass : ItemBase, StorageItem { }
}
