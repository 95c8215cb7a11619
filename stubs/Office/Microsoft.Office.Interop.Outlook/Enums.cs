// Stand-in for the Outlook object model: the Ol* enumerations the project uses, with Outlook's values.
// OlFormatDateTime and OlFormatNumber are not here: the project holds them (Evtalix.Office.Outlook).
namespace Microsoft.Office.Interop.Outlook
{
	public enum OlAddressEntryUserType { olExchangeUserAddressEntry = 0, olExchangeRemoteUserAddressEntry = 5, olSmtpAddressEntry = 30 }
	public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }
	public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }
	/// <summary>
	/// Only some of Outlook's default folders, with its values; Outbox, Journal and others are not
	/// here.
	/// </summary>
	public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9, olFolderContacts = 10, olFolderNotes = 12, olFolderTasks = 13, olFolderDrafts = 16 }
	public enum OlFormatYesNo { olFormatYesNoYesNo = 1 }
	public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }
	public enum OlInspectorClose { olSave = 0, olDiscard = 1 }
	public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3, olJournalItem = 4, olNoteItem = 5, olPostItem = 6 }
	public enum OlMeetingStatus { olNonMeeting = 0, olMeeting = 1, olMeetingCanceled = 5, olMeetingReceivedAndCanceled = 7 }
	public enum OlNavigationModuleType { olModuleMail = 0, olModuleCalendar = 1, olModuleContacts = 2, olModuleTasks = 3, olModuleJournal = 4, olModuleNotes = 5, olModuleFolderList = 6, olModuleShortcuts = 7, olModuleSolutions = 8 }
	public enum OlObjectClass { olNamespace = 1 }
	public enum OlRecurrenceState { olApptNotRecurring = 0 }
	/// <summary>
	/// olResponseTentative (2) and olResponseAccepted (3) are not here, so those values from
	/// Outlook print as bare numbers.
	/// </summary>
	public enum OlResponseStatus { olResponseNone = 0, olResponseOrganized = 1, olResponseDeclined = 4, olResponseNotResponded = 5 }
	public enum OlSaveAsType { olTXT = 0, olRTF = 1, olHTML = 5, olMSGUnicode = 9 }
	public enum OlSensitivity { olNormal = 0, olPrivate = 2 }
	public enum OlStorageIdentifierType { olIdentifyBySubject = 2 }
	public enum OlTaskStatus { olTaskNotStarted = 0, olTaskInProgress = 1, olTaskComplete = 2, olTaskDeferred = 4 }
	public enum OlUserPropertyType { olOutlookInternal = 0, olText = 1, olNumber = 3, olDateTime = 5, olYesNo = 6, olInteger = 20 }
	public enum OlViewSaveOption { olViewSaveOptionThisFolderEveryone = 0, olViewSaveOptionAllFoldersOfType = 2 }
	public enum OlViewType { olTableView = 0 }
	public enum OlExchangeStoreType { olNotExchange = 3 }
}
