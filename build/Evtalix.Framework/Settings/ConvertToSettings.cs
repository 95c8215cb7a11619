/*
 * Holds the options for converting an email: attachment handling, reply and forward behaviour, and
 * subject, recipient and prefix options. Each option is a JSON-serialized property whose setter
 * stores the value and raises a change notification only when the value differs. The
 * SettingsProperty attributes carry the tab metadata: group, display and description resource
 * keys, default value, order and control type. DependsOnProperty ties a child option to a parent
 * checkbox. Two trigger methods attach confirm-prompt metadata to the two reply options.
 */
using System;
using Evtalix.Framework.Settings.Meta;
using Newtonsoft.Json;

namespace Evtalix.Framework.Settings
{
	/// <summary>
	/// The tab's display name is given as a resource key rather than text, and Order 600 is the
	/// tab's sort value.
	/// </summary>
	[SettingsTab(DisplayNameResourceKey = "ConvertToSettings_Tab_DisplayName", Order = 600)]
	public class ConvertToSettings : NotifyObjectBase
	{
		/// <summary>
		/// The group names are constants so that every property of a group carries exactly the same
		/// GroupName string.
		/// </summary>
		private const string AttachmentsGroupName = "Attachments";
		private const string ReplyGroupName = "Reply / Forward";
		private const string MiscGroupName = "Misc";

		private bool _addIdToEmailSubject;
		private bool _includeRecipients;
		private bool _allowCustomEmailPrefix;
		private string _customEmailPrefix;
		private bool _includeAttachments;
		private bool _includeEmbeddedImages;
		private bool _includeAttachmentsWhenLinking;
		private bool _includeFileAttachments;
		private bool _addEmailAsAttachment;
		private SaveEmailAsFormat _saveEmailAs;
		private bool _addEmailAsAttachmentWhenReply;
		private bool _addPartBodyAsNewNoteWhenReply;

		/// <summary>
		/// Only this property gives the Misc group a GroupNameResourceKey and GroupOrder 9; the
		/// other Misc properties set just GroupName.
		/// </summary>
		[SettingsProperty(GroupName = MiscGroupName, GroupNameResourceKey = "ConvertToSettings_MiscGroupName", GroupOrder = 9, DisplayNameResourceKey = "ConvertToSettings_AddIdToEmailSubject_DisplayName", DefaultValue = true, DataType = SettingModelDataType.Checkbox, DescriptionResourceKey = "ConvertToSettings_AddIdToEmailSubject_Description")]
		[JsonProperty]
		public bool AddIdToEmailSubject
		{
			get
			{
				return _addIdToEmailSubject;
			}
			set
			{
				// The equality guard means assigning the current value raises no PropertyChanged;
				// every setter in this class follows the same pattern.
				if (_addIdToEmailSubject != value)
				{
					_addIdToEmailSubject = value;
					NotifyOfPropertyChange(nameof(AddIdToEmailSubject));
				}
			}
		}
		
		/// <summary>
		/// [JsonProperty] without a name makes Json.NET use the property name
		/// IncludeRecipientsWhenLinking, not the field name _includeRecipients.
		/// </summary>
		[SettingsProperty(GroupName = MiscGroupName, DisplayNameResourceKey = "ConvertToSettings_IncludeRecipients_DisplayName", DefaultValue = true, Order = 10, DataType = SettingModelDataType.Checkbox)]
		[JsonProperty]
		public bool IncludeRecipientsWhenLinking
		{
			get
			{
				return _includeRecipients;
			}
			set
			{
				if (_includeRecipients != value)
				{
					_includeRecipients = value;
					NotifyOfPropertyChange(nameof(IncludeRecipientsWhenLinking));
				}
			}
		}
		
		/// <summary>
		/// Parent checkbox for EmailPrefixAs, which names it in DependsOnProperty; it defaults to
		/// false.
		/// </summary>
		[SettingsProperty(GroupName = MiscGroupName, DisplayNameResourceKey = "ConvertToSettings_CustomPrefix_DisplayName", DefaultValue = false, Order = 11, DataType = SettingModelDataType.Checkbox)]
		[JsonProperty]
		public bool CustomEmailPrefixCheckBox
		{
			get
			{
				return _allowCustomEmailPrefix;
			}
			set
			{
				if (_allowCustomEmailPrefix != value)
				{
					_allowCustomEmailPrefix = value;
					NotifyOfPropertyChange(nameof(CustomEmailPrefixCheckBox));
				}
			}
		}
		
		/// <summary>
		/// Defaults to null and uses the CustomEmailTag control type; unlike its neighbours it
		/// supplies a description key but no display name key.
		/// </summary>
		[SettingsProperty(GroupName = MiscGroupName, DependsOnProperty = nameof(CustomEmailPrefixCheckBox), DescriptionResourceKey = "ConvertToSettings_CustomPrefix_Description", DefaultValue = null, Order = 12, DataType = SettingModelDataType.CustomEmailTag)]
		[JsonProperty]
		public string EmailPrefixAs
		{
			get
			{
				return _customEmailPrefix;
			}
			set
			{
				// The static String.Equals accepts null on either side: null against null counts
				// as equal, but changing null to "" counts as a change and raises a notification.
				if (!String.Equals(_customEmailPrefix, value))
				{
					_customEmailPrefix = value;
					NotifyOfPropertyChange(nameof(EmailPrefixAs));
				}
			}
		}

		/// <summary>
		/// Parent of IncludeEmbeddedImages (Order 1), IncludeFileAttachments (Order 2) and
		/// IncludeAttachmentsWhenLinking (Order 3); it sets no Order of its own.
		/// </summary>
		[SettingsProperty(GroupName = AttachmentsGroupName, DisplayNameResourceKey = "ConvertToSettings_Attachments_IncludeAttachments_DisplayName", DefaultValue = true, DataType = SettingModelDataType.Checkbox)]
		[JsonProperty]
		public bool IncludeAttachments
		{
			get
			{
				return _includeAttachments;
			}
			set
			{
				if (value != _includeAttachments)
				{
					_includeAttachments = value;
					NotifyOfPropertyChange(nameof(IncludeAttachments));
				}
			}
		}

		[SettingsProperty(GroupName = AttachmentsGroupName, DependsOnProperty = nameof(IncludeAttachments), DisplayNameResourceKey = "ConvertToSettings_Attachments_EmbeddedImages_DisplayName", DefaultValue = true, Order = 1, DataType = SettingModelDataType.Checkbox)]
		[JsonProperty]
		public bool IncludeEmbeddedImages
		{
			get
			{
				return _includeEmbeddedImages;
			}
			set
			{
				if (value != _includeEmbeddedImages)
				{
					_includeEmbeddedImages = value;
					NotifyOfPropertyChange(nameof(IncludeEmbeddedImages));
				}
			}
		}

		/// <summary>
		/// Declared before IncludeFileAttachments but given Order 3, so the Order values, not
		/// declaration order, set the sequence within the group.
		/// </summary>
		[SettingsProperty(GroupName = AttachmentsGroupName, DependsOnProperty = nameof(IncludeAttachments), DisplayNameResourceKey = "ConvertToSettings_Attachments_WhenLinking_DisplayName", DefaultValue = true, Order = 3, DataType = SettingModelDataType.Checkbox)]
		[JsonProperty]
		public bool IncludeAttachmentsWhenLinking
		{
			get
			{
				return _includeAttachmentsWhenLinking;
			}
			set
			{
				if (value != _includeAttachmentsWhenLinking)
				{
					_includeAttachmentsWhenLinking = value;
					NotifyOfPropertyChange(nameof(IncludeAttachmentsWhenLinking));
				}
			}
		}

		[SettingsProperty(GroupName = AttachmentsGroupName, DependsOnProperty = nameof(IncludeAttachments), DisplayNameResourceKey = "ConvertToSettings_Attachments_AllOther_DisplayName", DefaultValue = true, Order = 2, DataType = SettingModelDataType.Checkbox)]
		[JsonProperty]
		public bool IncludeFileAttachments
		{
			get
			{
				return _includeFileAttachments;
			}
			set
			{
				if (value != _includeFileAttachments)
				{
					_includeFileAttachments = value;
					NotifyOfPropertyChange(nameof(IncludeFileAttachments));
				}
			}
		}

		/// <summary>
		/// Parent of SaveEmailAs through DependsOnProperty.
		/// </summary>
		[SettingsProperty(GroupName = AttachmentsGroupName, DisplayNameResourceKey = "ConvertToSettings_Attachments_IncludeEmailAsAttachments_DisplayName", DefaultValue = true, DataType = SettingModelDataType.Checkbox)]
		[JsonProperty]
		public bool AddEmailAsAttachment
		{
			get
			{
				return _addEmailAsAttachment;
			}
			set
			{
				if (value != _addEmailAsAttachment)
				{
					_addEmailAsAttachment = value;
					NotifyOfPropertyChange(nameof(AddEmailAsAttachment));
				}
			}
		}

		/// <summary>
		/// Shown as a combobox and defaults to SaveEmailAsFormat.Msg.
		/// </summary>
		[SettingsProperty(GroupName = AttachmentsGroupName, DependsOnProperty = nameof(AddEmailAsAttachment), DisplayNameResourceKey = "ConvertToSettings_Attachments_AddAs_DisplayName", DefaultValue = SaveEmailAsFormat.Msg, DataType = SettingModelDataType.Combobox)]
		[JsonProperty]
		public SaveEmailAsFormat SaveEmailAs
		{
			get
			{
				return _saveEmailAs;
			}
			set
			{
				if (value != _saveEmailAs)
				{
					_saveEmailAs = value;
					NotifyOfPropertyChange(nameof(SaveEmailAs));
				}
			}
		}

		/// <summary>
		/// Defaults to false; GetAddEmailAsAttachmentWhenReplyEvent below attaches a must-confirm
		/// restart prompt to this property.
		/// </summary>
		[SettingsProperty(GroupName = ReplyGroupName, DisplayNameResourceKey = "ConvertToSettings_Attachments_AddEmailAsAttachmentWhenReply_DisplayName", DefaultValue = false, DataType = SettingModelDataType.Checkbox)]
		[JsonProperty]
		public bool AddEmailAsAttachmentWhenReply
		{
			get
			{
				return _addEmailAsAttachmentWhenReply;
			}
			set
			{
				if (value != _addEmailAsAttachmentWhenReply)
				{
					_addEmailAsAttachmentWhenReply = value;
					NotifyOfPropertyChange(nameof(AddEmailAsAttachmentWhenReply));
				}
			}
		}

		/// <summary>
		/// Defaults to false; GetAddPartBodyAsNewNoteWhenReplyEvent below attaches the same
		/// must-confirm restart prompt to this property.
		/// </summary>
		[SettingsProperty(GroupName = ReplyGroupName, DisplayNameResourceKey = "ConvertToSettings_Attachments_AddBodyAsNewNoteWhenReply_DisplayName", DefaultValue = false, DataType = SettingModelDataType.Checkbox)]
		[JsonProperty]
		public bool AddPartBodyAsNewNoteWhenReply
		{
			get
			{
				return _addPartBodyAsNewNoteWhenReply;
			}
			set
			{
				if (value != _addPartBodyAsNewNoteWhenReply)
				{
					_addPartBodyAsNewNoteWhenReply = value;
					NotifyOfPropertyChange(nameof(AddPartBodyAsNewNoteWhenReply));
				}
			}
		}

		/// <summary>
		/// Dummy event handler for setting triggers.
		/// </summary>
		[SettingsTrigger(PropertyName = nameof(AddEmailAsAttachmentWhenReply), MustAskConfirm = true, DisplayNameResourceKey = "ConvertToSettings_MustRestart_DisplayName", ConfirmResourceKey = "ConvertToSettings_MustRestart_Confirm")]
		public EventHandler GetAddEmailAsAttachmentWhenReplyEvent()
		{
			// The body returns null, so only the attribute does anything: it ties MustAskConfirm
			// and the restart resource keys to AddEmailAsAttachmentWhenReply.
			return null;
		}

		/// <summary>
		/// Dummy event handler for setting triggers.
		/// </summary>
		[SettingsTrigger(PropertyName = nameof(AddPartBodyAsNewNoteWhenReply), MustAskConfirm = true, DisplayNameResourceKey = "ConvertToSettings_MustRestart_DisplayName", ConfirmResourceKey = "ConvertToSettings_MustRestart_Confirm")]
		public EventHandler GetAddPartBodyAsNewNoteWhenReplyEvent()
		{
			// As above, the attribute alone links the restart confirmation to
			// AddPartBodyAsNewNoteWhenReply.
			return null;
		}
	}
}
