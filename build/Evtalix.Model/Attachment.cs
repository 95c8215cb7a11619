using System;
using System.IO;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Ui.Code;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
    /// <summary>
    /// An attachment, contains a document or image.
    /// </summary>
    public class Attachment : EntityBase, IAttachment, IRichTextInlineSource
    {

        /// <summary>
        /// Allows access to the file data as a stream, especially for teh better for loading and scaling of images
        /// </summary>
        public Func<Task<Stream>> GetAsStream
        {
            get { return _getAsStream; }
            set
            {
                // Delegate equality compares the target and the method. A new delegate for the
                // same method on the same target counts as equal and raises no notification, while
                // a separate lambda or closure instance usually counts as different.
                if (Equals(GetAsStream, value)) { return;}

                _getAsStream = value;
                NotifyOfPropertyChange(nameof(GetAsStream));
            }
        }

        /// <summary>
        /// The filename of the attachment, always set on saving or getting.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                // Ordinal comparison is case sensitive, so renaming "a.png" to "A.PNG" notifies.
                // Null and the empty string also count as different values.
                if (string.Equals(_fileName, value, StringComparison.Ordinal)) return;

                _fileName = value;
                NotifyOfPropertyChange(nameof(FileName));
            }
        }

        /// <summary>
        /// The type of attachment, for example PNG, or HTML.
        /// </summary>
        public string FileType
        {
            get { return _fileType; }
            set
            {
                if (string.Equals(_fileType, value, StringComparison.Ordinal)) return;

                _fileType = value;
                NotifyOfPropertyChange(nameof(FileType));
            }
        }


        /// <summary>
        /// The length of the file in bytes.
        /// </summary>
        public long FileLength
        {
            get { return _fileLength; }
            set
            {
                // Every setter returns early when the value is unchanged, so views are notified
                // only on a real change and repeated assignments stay silent.
                if (_fileLength == value) return;

                _fileLength = value;
                NotifyOfPropertyChange(nameof(FileLength));
            }
        }

        /// <summary>
        /// The file's data.
        /// </summary>
        public byte[] FileContents
        {
            get { return _fileContents; }
            set
            {
                // Equals on byte arrays compares references, not bytes. A new array with identical
                // contents still raises a notification. Changing bytes inside the current array in
                // place raises none, so replace the array to have bound views refresh.
                if (Equals(FileContents, value)) return;

                _fileContents = value;
                NotifyOfPropertyChange(nameof(FileContents));
            }
        }

        /// <summary>
        /// An HTTP url which can be used to request the file's content directly.
        /// </summary>
        public string FileContentUrl
        {
            get { return _fileContentUrl; }
            set
            {
                if (string.Equals(_fileContentUrl, value, StringComparison.Ordinal)) return;

                _fileContentUrl = value;
                NotifyOfPropertyChange(nameof(FileContentUrl));
            }
        }

        /// <summary>
        /// Free text description about the attachment's content.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;

                _description = value;
                NotifyOfPropertyChange(nameof(Description));
            }
        }

        /// <summary>
        /// The identifier of the project this attachment has been assisgned.
        /// </summary>
        public Supportable<string> ProjectId
        {
            get { return _projectId; }
            set
            {
                // The unchanged check relies on the equality that Supportable defines, so any
                // change to that operator changes when this property notifies.
                if (ProjectId == value) return;

                _projectId = value;
                NotifyOfPropertyChange(nameof(ProjectId));
            }
        }

        /// <summary>
        /// The identifier of the task this attachment is attached to.
        /// </summary>
        public Supportable<string> TaskId
        {
            get { return _taskId; }
            set
            {
                if (TaskId == value) return;

                _taskId = value;
                NotifyOfPropertyChange(nameof(TaskId));
            }
        }

        /// <summary>
        /// The identifier of the message this attachment is attached to.
        /// </summary>
        public Supportable<int> MessageId
        {
            get { return _messageId; }
            set
            {
                if (MessageId == value) return;

                _messageId = value;
                NotifyOfPropertyChange(nameof(MessageId));
            }
        }

        /// <summary>
        /// The identifier of the user who posted this attachment.
        /// </summary>
        public int UserId
        {
            get { return _userId; }
            set
            {
                if (_userId == value) return;

                _userId = value;
                NotifyOfPropertyChange(nameof(UserId));
            }
        }

        /// <summary>
        /// Username of the person who created the attachment.
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                if (string.Equals(_userName, value, StringComparison.Ordinal)) return;

                _userName = value;
                NotifyOfPropertyChange(nameof(UserName));
            }
        }


        /// <summary>
        /// Date this attachment was posted.
        /// </summary>
        public DateTime PostDate
        {
            get { return _postDate; }
            set
            {
                // DateTime.Equals compares ticks only and ignores Kind. A UTC value and a local
                // value with the same ticks are treated as unchanged, so switching only the Kind
                // raises no notification and keeps the old Kind.
                if (DateTime.Equals(_postDate, value)) return;

                _postDate = value;
                NotifyOfPropertyChange(nameof(PostDate));
            }
        }

        /// <summary>
        /// The backing fields start as null, zero or default(DateTime). Those initial values never
        /// raise a change notification, so bound views see them only when they first read the
        /// properties.
        /// </summary>
        private Func<Task<Stream>> _getAsStream;
        private string _fileName;
        private string _fileType;
        private long _fileLength;
        private byte[] _fileContents;
        private string _fileContentUrl;
        private string _description;
        private Supportable<string> _projectId;
        private Supportable<string> _taskId;
        private Supportable<int> _messageId;
        private int _userId;
        private string _userName;
        private DateTime _postDate;
    }
}
