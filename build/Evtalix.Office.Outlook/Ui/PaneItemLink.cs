/*
 * Wraps pane items (Outlook mail items and store entity adapters) behind one link surface used to
 * tag, link and export them for tasks. Static helpers add, strip and parse a task-ID tag in
 * subjects, built from the product's prefix template. Mail links also store the ID in a user
 * property and switch the message class. MailItemLink can save a mail to a temp file in the
 * configured format and collect its attachments and recipients. TaskAdapterBinder extends
 * LinkedTaskBinder so that a new task's view model receives the task adapter's attachments.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Evtalix.EasyProjects.Ui.ViewModels.TaskView;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Office.Outlook.Addin.FormRegions;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Services;
using Microsoft.Office.Interop.Outlook;
using NLog;
using OutlookTask = Microsoft.Office.Interop.Outlook.TaskItem;

#endregion

namespace Evtalix.Office.Outlook.Ui
{

    /// <summary>
    /// Subclasses supply the subject, bodies, start date, Save and AsRead; the shared members
    /// handle subject tagging and give empty defaults for attachments, recipients and export.
    /// </summary>
    public abstract class PaneItemLink : NotifyObjectBase
    {
        #region Common

        public abstract string Subject { get; set; }

        public abstract int? SubjectId { get; }

        public abstract string HTMLBody { get; }

        public abstract object RTFBody { get; }

        public abstract string Body { get; }

        public abstract DateTime? StartDate { get; }

        public abstract void Save();

        #endregion

        #region Retrieving Id By Subject Methods

        /// <summary>
        /// Prepends the template with {id} filled in; for example, template "P{id}", id 42 and
        /// subject "Hello" give "P42 Hello".
        /// </summary>
        public static string GetSubjectWithId(int? id, string subject)
        {
            var idBySubject = MailItemLink.GetIdBySubject(subject);
            // Returns the subject unchanged when the parsed ID is set, equals id and "#id" appears
            // literally, so linking again does not stack tags.
            if (!(idBySubject.IsEmptyOrNullId() || idBySubject != id || !subject.Contains($"#{idBySubject}"))) return subject;
            // An empty id also leaves the subject unchanged.
            if (id.IsEmptyOrNullId()) return subject;
            var prefix = ProductInfo.Current.PrefixKeyIDIntoSubject.Replace("{id}", $"{id}");
            // No space goes before a subject that starts with "[", which matches the "[" check in
            // RemoveIdFromSubject.
            if (!subject.IsNullOrEmpty() && !subject.StartsWith("[")) subject = " " + subject;
            return prefix + subject;
        }

        /// <summary>
        /// Strips the tag GetSubjectWithId puts at the start: the prefix template with "{id}"
        /// filled in, and the space after it. Otherwise it strips "[prefix #id]" with or without
        /// a trailing space, with the raw prefix template.
        /// </summary>
        public static string RemoveIdFromSubject(int id, string subject)
        {
            var prefix = ProductInfo.Current.PrefixKeyIDIntoSubject;
            if (id.IsEmptyId() || subject.IsNullOrEmpty()) return subject;
            var tag = prefix.Replace("{id}", $"{id}");
            if (subject == tag) return string.Empty;
            if (subject.StartsWith(tag + " ")) return subject.Substring(tag.Length + 1);
            // Covers the no-space case that GetSubjectWithId uses for subjects starting with "[".
            if (subject.StartsWith(tag + "[")) return subject.Substring(tag.Length);
            return subject.Replace($"[{prefix} #{id}] ", "").Replace($"[{prefix} #{id}]", "");
        }

        #region Attachments

        /// <summary>
        /// Empty by default; only MailItemLink yields attachment paths.
        /// </summary>
        public virtual IEnumerable<string> GetAttachments()
        {
            yield break;
        }

        #endregion

        #region Recipients

        public virtual IEnumerable<string> GetRecipients()
        {
            yield break;
        }

        #endregion

        #endregion


        public virtual BodyFormat BodyFormat { get; }


        #region Link Task To Subject

        /// <summary>
        /// Tags the subject only when the AddIdToEmailSubject setting is on; MailItemLink calls
        /// this before storing the ID on the mail, while BaseAdapterLink overrides it with a no-op.
        /// </summary>
        public virtual void LinkItemWithTaskId(int id)
        {
            if (SettingsManager.Current.ConvertToSettings.AddIdToEmailSubject)
                Subject = GetSubjectWithId(id, Subject);
        }

        /// <summary>
        /// Mirrors LinkItemWithTaskId, stripping the tag under the same setting.
        /// </summary>
        public virtual void UnlinkItemWithTaskId(int id)
        {
            if (SettingsManager.Current.ConvertToSettings.AddIdToEmailSubject)
                Subject = RemoveIdFromSubject(id, Subject);

        }
        #endregion

        #region Metadata

        public virtual bool IsStoreItem => false;

        public virtual bool IsStoreTaskItem => false;

        #endregion


        public abstract void AsRead();


        /// <summary>
        /// Null means no export; MailItemLink returns the temp file it writes.
        /// </summary>
        public virtual string SaveAsPath()
        {
            return null;
        }
    }


    /// <summary>
    /// OutlookTask in Outlook Store?
    /// </summary>
    public class BaseAdapterLink<T> : PaneItemLink where T : EntityAdapterBase
    {
        private readonly T _item;

        /// <summary>
        /// EntryID is read from the entity once here and does not follow later changes.
        /// </summary>
        public BaseAdapterLink(T item)
        {
            _item = item;
            EntryID = item.EntryID;
        }

        public string EntryID { get; }

        public override string Subject { get => _item.Name; set => _item.Name = value; }
        public override int? SubjectId => _item.Id;
        /// <summary>
        /// Store entities expose no body text or start date, so these are fixed empty values.
        /// </summary>
        public override string HTMLBody => "";
        public override object RTFBody => "";
        public override string Body => "";
        public override DateTime? StartDate => null;
        public override void Save()
        {
            _item.Save();
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public override void LinkItemWithTaskId(int id)
        {
        }

        #region Metadata

        /// <summary>
        /// Uses an exact type match, so a T derived from TaskAdapter reports false.
        /// </summary>
        public override bool IsStoreTaskItem => typeof(T) == typeof(TaskAdapter);
        public override bool IsStoreItem => true;

        #endregion


        public override void AsRead()
        {
            _item.UnRead = false;
        }
    }


    public class MailItemLink : PaneItemLink
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly MailItem _item;

        /// <summary>
        /// Name of the user property that stores the linked ID as a string; GetLinkedId reads it
        /// before any subject parsing.
        /// </summary>
        public static readonly string UserPropertyLinkedIytemId = "Item Link Id";
        /// <summary>
        /// Message class given to linked mails in place of the plain "IPM.Note".
        /// </summary>
        public static readonly string MessageClassMailItemLinked = "IPM.Note.ItemLink";


        public MailItemLink(MailItem item)
        {
            _item = item;

            DateTime? itemReceivedTime = null;
            // ReceivedTime is read through the non-critical handler, so a failing read leaves
            // StartDate null instead of failing construction.
            ExecuteExtensions.DoAndHandleAsNonCriticalException(_logger, () => { itemReceivedTime = _item.ReceivedTime; }, "MailItemLink.ReceivedTime");
            if (itemReceivedTime != null) StartDate = itemReceivedTime;
        }

        public override string Subject { get => _item.Subject; set => _item.Subject = value; }

        /// <summary>
        /// Linked ID from the user property or the subject, read through the non-critical handler.
        /// </summary>
        public override int? SubjectId => ExecuteExtensions.DoAndHandleAsNonCriticalException(_logger, (() => GetLinkedId(_item)), "SubjectId");

        public override string HTMLBody => _item.HTMLBody;
        public override object RTFBody => _item.RTFBody;

        #region Custom Properties

        public override BodyFormat BodyFormat
        {
            get
            {
                // Outlook formats map one to one; unspecified or unknown values become
                // Unspecified.
                switch (_item.BodyFormat)
                {
                    case OlBodyFormat.olFormatHTML:
                        return BodyFormat.HTML;
                    case OlBodyFormat.olFormatPlain:
                        return BodyFormat.Plain;
                    case OlBodyFormat.olFormatRichText:
                        return BodyFormat.RichText;
                    case OlBodyFormat.olFormatUnspecified:
                    default:
                        return BodyFormat.Unspecified;
                }
            }
        }
        #endregion


        public override string Body => _item.Body;
        public override DateTime? StartDate { get; }

        #region Link Task To Subject

        /// <summary>
        /// Tags the subject if the setting allows, stores the ID, changes the class only from plain
        /// "IPM.Note", then saves once.
        /// </summary>
        public override void LinkItemWithTaskId(int id)
        {
            base.LinkItemWithTaskId(id);
            _item.SetPropertyStringValue(UserPropertyLinkedIytemId, id.ToStringId());
            // Set item as linked.
            if (_item.MessageClass == "IPM.Note") _item.MessageClass = MessageClassMailItemLinked;

            Save();
        }

        public override void UnlinkItemWithTaskId(int id)
        {
            base.UnlinkItemWithTaskId(id);
            // Writing an empty string makes GetLinkedId fall back to parsing the subject.
            _item.SetPropertyStringValue(UserPropertyLinkedIytemId, string.Empty);
            // Set item as unlinked.
            if (_item.MessageClass != "IPM.Note") _item.MessageClass = "IPM.Note";
            Save();
        }

        #endregion


        /// <summary>
        /// Writes only when Outlook reports unsaved changes; errors go to the non-critical handler.
        /// </summary>
        public override void Save()
        {
            ExecuteExtensions.DoAndHandleAsNonCriticalException(_logger,
                () =>
                {
                    if (!_item.Saved)
                        _item.Save();
                },
                "Save");
        }

        public override string SaveAsPath()
        {
            var filename = FilePathExtensions.EscapeForFileName(Subject);
            return SaveToFile(_item, filename);
        }

        /// <summary>
        /// Writes into the temp directory with the extension and Outlook save type chosen by the
        /// SaveEmailAs setting; for example, Html gives filename + ".html". Any other setting value
        /// throws ArgumentOutOfRangeException before anything is written.
        /// </summary>
        public static string SaveToFile(MailItem item, string filename)
        {
            string tempPath = Path.GetTempPath();
            switch (SettingsManager.Current.ConvertToSettings.SaveEmailAs)
            {
                case SaveEmailAsFormat.Msg:
                    tempPath = Path.Combine(tempPath, filename + ".msg");
                    item.SaveAs(tempPath, OlSaveAsType.olMSGUnicode);
                    break;
                case SaveEmailAsFormat.Text:
                    tempPath = Path.Combine(tempPath, filename + ".txt");
                    item.SaveAs(tempPath, OlSaveAsType.olTXT);
                    break;
                case SaveEmailAsFormat.Html:
                    tempPath = Path.Combine(tempPath, filename + ".html");
                    item.SaveAs(tempPath, OlSaveAsType.olHTML);
                    break;
                case SaveEmailAsFormat.Rtf:
                    tempPath = Path.Combine(tempPath, filename + ".rtf");
                    item.SaveAs(tempPath, OlSaveAsType.olRTF);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return tempPath;
        }


        /// <summary>
        /// Mail items keep their read state; only store entities clear their unread flag.
        /// </summary>
        public override void AsRead()
        {
        }

        /// <summary>
        /// Tries patterns in order and returns the first ID found: the prefix tag first, then two
        /// more forms when IsRedmine is set, then an "(ID: n)" form when IsEp is set.
        /// </summary>
        public static int? GetIdBySubject(string subject)
        {
            var id = ProductInfo.Current.PrefixKeyIDIntoSubject.Replace("-", "");
            var sID = string.Empty;
            if (string.IsNullOrEmpty(subject)) return sID.ToId();

            // matches [Prefix#ID]
            var rx = new Regex(@"\[" + id + @"[\s#-]*(?'id'\d+)\]", RegexOptions.IgnoreCase);
            // The pattern above takes the prefix template with hyphens removed as is, then any
            // spaces, '#' or '-' and digits in brackets; with prefix text P, both "[P #12]" and
            // "[P-12]" yield 12, ignoring case.
            var match = rx.Match(subject);
            if (match.Success)
            {
                sID = match.Groups["id"]?.Value;
                return sID.ToId();
            }

            if (ProductInfo.Current.IsRedmine)
            {
                // matches [SysName - TrackName #ID] for new Redmine ver 3,4,5
                rx = new Regex(@"\[.* - .* #(?'id'\d+)\]", RegexOptions.IgnoreCase);
                // For example, "[A - B #7] text" yields 7.
                match = rx.Match(subject);
                if (match.Success)
                {
                    sID = match.Groups["id"]?.Value;
                    return sID.ToId();
                }

                // matches [TrackName #ID] for Redmine ver 3,4,5
                rx = new Regex(@".* \[.* #(?'id'\d+)\]*$", RegexOptions.IgnoreCase);
                // The pattern above needs text and a space before "[", with the digits at the end
                // and optionally followed by "]"; for example, "Re [Bug #9]" yields 9.
                match = rx.Match(subject);
                if (match.Success)
                {
                    sID = match.Groups["id"]?.Value;
                    return sID.ToId();
                }
            }



            if (ProductInfo.Current.IsEp)
            {
                // Matches "(ID:", a non-breaking space and digits, followed later by " — " and a
                // period, as in "(ID: 5) Task — Project." with that space, which yields 5.
                rx = new Regex(@"\(ID:\u00A0(?'id'\d+)\).* — .*\.", RegexOptions.IgnoreCase);
                match = rx.Match(subject);
                if (match.Success)
                {
                    sID = match.Groups["id"]?.Value;
                    return sID.ToId();
                }
            }

            return sID.ToId();
        }

        /// <summary>
        /// The stored user property comes first; failing that, the subject tag, then the product's
        /// notification-subject pattern.
        /// </summary>
        public static int? GetLinkedId(MailItem item)
        {
            var value = item.GetPropertyValue<string>(UserPropertyLinkedIytemId, "");

            if (!value.IsNullOrEmpty())
            {
                return value.ToNullableId();
            }
            var subject = item.Subject;

            var id = GetIdBySubject(subject);
            return id.IsNotEmptyOrNullId() ? id : GetIdByNotificationSubject(subject);
        }

        private static int? GetIdByNotificationSubject(string subject)
        {
            int? sID = null;
            if (string.IsNullOrEmpty(subject)) return null;
            // The pattern from ProductInfo supplies the ID through its named group "id"; no match
            // returns null.
            var rxEmailNotification = new Regex(ProductInfo.Current.EmailNotificationSubjectRegex, RegexOptions.IgnoreCase);
            var match = rxEmailNotification.Match(subject);
            if (match.Success) sID = match.Groups["id"]?.Value.ToId();
            return sID;
        }



        #region Attachments

        /// <summary>
        /// Filters each attachment by the embedded-image and file-attachment settings, copies it to
        /// a local file and collects the path; a failure on one attachment is logged and the rest
        /// continue.
        /// </summary>
        public override IEnumerable<string> GetAttachments()
        {
            var attachments = new List<string>();
            var atts = _item.GetMailAttachments();

            foreach (Attachment att in atts)
            {
                try
                {
                    var isEmbedded = att.IsEmbedded();
                    if (isEmbedded && !SettingsManager.Current.ConvertToSettings.IncludeEmbeddedImages) continue;
                    if (!isEmbedded && !SettingsManager.Current.ConvertToSettings.IncludeFileAttachments) continue;

                    var attachment = new AttachmentAdapter(att);
                    attachments.Add(attachment.SaveAsLocalFile());
                }
                catch (System.Exception e)
                {
                    _logger.Warn(e, "Error copying task attachments.");
                }
            }
            return attachments;
        }

        #endregion

        #region Recipients

        /// <summary>
        /// Lazily yields recipient emails using Outlook's 1-based indexing, so a Count of 2 reads
        /// items 1 and 2, then yields the sender's email last when there is a sender.
        /// </summary>
        public override IEnumerable<string> GetRecipients()
        {
            if (_item.Recipients != null)
                for (var j = 1; j <= _item.Recipients.Count; j++)
                {
                    var m = _item.Recipients[j];
                    yield return m.AddressEntry.GetAddressEntryEmail();
                }
            if (_item.Sender != null)
                yield return _item.Sender.GetAddressEntryEmail();
        }

        #endregion
    }


    #region TaskAdapterBinder class

    /// <summary>
    /// Showing(TaskAdapter) must be used, because it stores the adapter before the base Showing
    /// calls the hook that reads its attachments.
    /// </summary>
    public class TaskAdapterBinder : LinkedTaskBinder
    {
        private TaskAdapter _taskAdapter;
        private ActivityChangesPropagator _activityChangesPropagator;

        private IDisposable _changedTask;

        public TaskAdapterBinder(WpfPanelHost elementHost) : base(elementHost)
        {
        }

        public void Showing(TaskAdapter taskAdapter)
        {
            _taskAdapter = taskAdapter;

            Showing(taskAdapter.TaskId);
        }

        /// <summary>
        /// Runs only for new tasks in editable mode: it drops the attachments the view model
        /// pre-added, then adds each adapter attachment after saving it to a local file.
        /// </summary>
        protected override void TaskViewModel_AfterActivation(TaskDetailsViewModel viewModel)
        {
            if (viewModel.IsNew)
            {
                viewModel.ClearPreAddedAttachments();
                foreach (var attachment in _taskAdapter.Attachments)
                {
                    viewModel.AddAttachmentFromFile(attachment.SaveAsLocalFile());
                }
            }

        }

        private static readonly Logger Logger = LogManager.GetLogger("TaskAdapterBinder");

    }

    #endregion
}
