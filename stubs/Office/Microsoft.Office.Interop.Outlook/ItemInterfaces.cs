// Stand-in for the Outlook object model: the item interfaces (task, mail, appointment, contact, post, note)
// and the parts items hold (user properties, attachments, recipients). OutlookItem is the stand-in's own
// base for the members every item type has.
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// Declares the item event delegates and the item interfaces. TaskItem, MailItem,
	/// AppointmentItem, ContactItem and PostItem each join their _-prefixed members with
	/// ItemEvents_10_Event, while NoteItem takes OutlookItem alone. StorageItem stands apart from
	/// OutlookItem with just Size, UserProperties and Save.
	/// </summary>
	public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);
	public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);
	public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);
	public delegate void ItemEvents_10_BeforeDeleteEventHandler(object Item, ref bool Cancel);
	public delegate void ItemEvents_10_PropertyChangeEventHandler(string Name);
	public delegate void ItemEvents_10_CustomPropertyChangeEventHandler(string Name);
	public delegate void ItemEvents_10_UnloadEventHandler();

	public interface ItemEvents_10_Event
	{
		event ItemEvents_10_OpenEventHandler Open;
		event ItemEvents_10_CloseEventHandler Close;
		event ItemEvents_10_WriteEventHandler Write;
		event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;
		event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
		event ItemEvents_10_CustomPropertyChangeEventHandler CustomPropertyChange;
		event ItemEvents_10_UnloadEventHandler Unload;
	}

	public interface OutlookItem
	{
		Attachments Attachments { get; }
		string Body { get; set; }
		string Categories { get; set; }
		string Companies { get; set; }
		string EntryID { get; }
		OlImportance Importance { get; set; }
		DateTime LastModificationTime { get; }
		string MessageClass { get; set; }
		dynamic Parent { get; }
		bool Saved { get; }
		OlSensitivity Sensitivity { get; set; }
		int Size { get; }
		string Subject { get; set; }
		bool UnRead { get; set; }
		UserProperties UserProperties { get; }
		void Close(OlInspectorClose SaveMode);
		void Delete();
		void Display(object Modal = null);
		dynamic Move(MAPIFolder DestFldr);
		void Save();
		void SaveAs(string Path, object Type = null);
	}

	public interface _TaskItem : OutlookItem
	{
		int ActualWork { get; set; }
		bool Complete { get; set; }
		string ContactNames { get; set; }
		DateTime DateCompleted { get; set; }
		DateTime DueDate { get; set; }
		string Owner { get; set; }
		int PercentComplete { get; set; }
		Recipients Recipients { get; }
		Account SendUsingAccount { get; }
		DateTime StartDate { get; set; }
		OlTaskStatus Status { get; set; }
		int TotalWork { get; set; }
	}

	public interface TaskItem : _TaskItem, ItemEvents_10_Event { }

	public interface _MailItem : OutlookItem
	{
		/// <summary>
		/// BodyFormat here and RTFBody below are read-only in this stub, while Outlook's MailItem
		/// lets both be set.
		/// </summary>
		OlBodyFormat BodyFormat { get; }
		string HTMLBody { get; set; }
		bool IsMarkedAsTask { get; }
		string ReceivedByName { get; }
		DateTime ReceivedTime { get; }
		Recipients Recipients { get; }
		dynamic RTFBody { get; }
		AddressEntry Sender { get; }
		string SenderEmailAddress { get; }
		string SenderName { get; }
		DateTime TaskDueDate { get; }
		DateTime TaskStartDate { get; }
		Conversation GetConversation();
	}

	public interface MailItem : _MailItem, ItemEvents_10_Event { }

	public interface _AppointmentItem : OutlookItem
	{
		bool AllDayEvent { get; set; }
		int Duration { get; set; }
		DateTime End { get; set; }
		string GlobalAppointmentID { get; }
		string Location { get; set; }
		OlMeetingStatus MeetingStatus { get; set; }
		string OptionalAttendees { get; set; }
		string Organizer { get; }
		Recipients Recipients { get; }
		OlRecurrenceState RecurrenceState { get; }
		string RequiredAttendees { get; set; }
		OlResponseStatus ResponseStatus { get; }
		Account SendUsingAccount { get; }
		DateTime Start { get; set; }
	}

	public interface AppointmentItem : _AppointmentItem, ItemEvents_10_Event { }

	public interface _ContactItem : OutlookItem
	{
		string Business2TelephoneNumber { get; set; }
		string BusinessAddressCity { get; set; }
		string BusinessAddressCountry { get; set; }
		string BusinessAddressPostalCode { get; set; }
		string BusinessAddressState { get; set; }
		string BusinessFaxNumber { get; set; }
		string BusinessTelephoneNumber { get; set; }
		string CompanyName { get; set; }
		string CustomerID { get; set; }
		string Email1Address { get; set; }
		string Email1DisplayName { get; set; }
		string FullName { get; set; }
		bool HasPicture { get; }
		string JobTitle { get; set; }
		string OtherAddress { get; set; }
		void AddBusinessCardLogoPicture(string Path);
		void AddPicture(string Path);
		void RemovePicture();
	}

	public interface ContactItem : _ContactItem, ItemEvents_10_Event { }

	public interface _PostItem : OutlookItem
	{
		OlBodyFormat BodyFormat { get; set; }
		string HTMLBody { get; set; }
		string TaskSubject { get; set; }
		void Post();
	}

	public interface PostItem : _PostItem, ItemEvents_10_Event { }

	public interface NoteItem : OutlookItem { }

	public interface StorageItem
	{
		int Size { get; }
		UserProperties UserProperties { get; }
		void Save();
	}

	/// <summary>The mails of a conversation; its table has a row per mail, with the columns asked for.</summary>
	public interface Conversation
	{
		Table GetTable();
		SimpleItems GetRootItems();
		SimpleItems GetChildren(object Item);
	}

	public interface SimpleItems : IEnumerable { }

	public interface Table
	{
		Columns Columns { get; }
		bool EndOfTable { get; }
		int GetRowCount();
		Row GetNextRow();
		void MoveToStart();
	}

	public interface Columns
	{
		void Add(string Name);
	}

	public interface Row
	{
		object this[object Index] { get; }
	}

	public interface Account
	{
		string SmtpAddress { get; }
	}

	public interface UserProperties : IEnumerable
	{
		UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null);
		UserProperty Find(string Name, object Custom = null);
	}

	public interface UserProperty
	{
		OlUserPropertyType Type { get; }
		dynamic Value { get; set; }
		void Delete();
	}

	public interface Attachments : IEnumerable
	{
		int Count { get; }
		Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null);
	}

	public interface Attachment
	{
		string DisplayName { get; }
		string FileName { get; }
		dynamic Parent { get; }
		PropertyAccessor PropertyAccessor { get; }
		int Size { get; }
		OlAttachmentType Type { get; }
		void SaveAsFile(string Path);
	}

	public interface Recipients : IEnumerable
	{
		int Count { get; }
		Recipient this[object Index] { get; }
		Recipient Add(string Name);
	}

	public interface Recipient
	{
		string Address { get; }
		AddressEntry AddressEntry { get; }
		OlResponseStatus MeetingResponseStatus { get; }
		string Name { get; }
		bool Resolved { get; }
		bool Resolve();
	}

	public interface AddressEntry
	{
		string Address { get; }
		OlAddressEntryUserType AddressEntryUserType { get; }
		PropertyAccessor PropertyAccessor { get; }
		ExchangeUser GetExchangeUser();
	}

	public interface ExchangeUser : AddressEntry
	{
		string PrimarySmtpAddress { get; }
	}
}
