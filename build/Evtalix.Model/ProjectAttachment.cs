/*
 * Describes one file attached to a project, with its data and its poster, as bindable properties.
 * They notify only when an assigned value differs from the stored one. ProjectAttachmentID reads
 * and writes the inherited Id rather than a field of its own, giving 0 when Id converts to null.
 */
using System;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
    /// <summary>
    /// A file attached to a project, posted by a user.
    /// </summary>
    public class ProjectAttachment : EntityBase, IPost
    {
        /// <summary>
        /// The numeric form of Id, as the older services set it.
        /// </summary>
        public int ProjectAttachmentID
        {
            get => Id.ToIdNullable() ?? 0;
            set => Id = value.ToIdString();
        }

        private int _projectId;
        private string _fileName;
        private string _fileType;
        /// <summary>
        /// FileLength is stored on its own. Assigning FileContents does not update it, so the two
        /// agree only if the caller sets both.
        /// </summary>
        private long _fileLength;
        private byte[] _fileContents;
        private string _description;
        private DateTime _postDate;
        private int _userId;
        private User _user;

        public int ProjectId
        {
            get => _projectId;
            set { if (_projectId == value) return; _projectId = value; NotifyOfPropertyChange(nameof(ProjectId)); }
        }

        public string FileName
        {
            get => _fileName;
            set { if (_fileName == value) return; _fileName = value; NotifyOfPropertyChange(nameof(FileName)); }
        }

        public string FileType
        {
            get => _fileType;
            set { if (_fileType == value) return; _fileType = value; NotifyOfPropertyChange(nameof(FileType)); }
        }

        public long FileLength
        {
            get => _fileLength;
            set { if (_fileLength == value) return; _fileLength = value; NotifyOfPropertyChange(nameof(FileLength)); }
        }

        public byte[] FileContents
        {
            get => _fileContents;
            // Arrays compare by reference here, so a new array with identical bytes counts as a
            // change and notifies.
            set { if (_fileContents == value) return; _fileContents = value; NotifyOfPropertyChange(nameof(FileContents)); }
        }

        public string Description
        {
            get => _description;
            set { if (_description == value) return; _description = value; NotifyOfPropertyChange(nameof(Description)); }
        }

        public DateTime PostDate
        {
            get => _postDate;
            // A non-nullable DateTime: until set it holds DateTime.MinValue, not null.
            set { if (_postDate == value) return; _postDate = value; NotifyOfPropertyChange(nameof(PostDate)); }
        }

        public int UserId
        {
            get => _userId;
            set { if (_userId == value) return; _userId = value; NotifyOfPropertyChange(nameof(UserId)); }
        }

        public User User
        {
            get => _user;
            // UserId and User are independent fields; setting one leaves the other as it was.
            set { if (Equals(_user, value)) return; _user = value; NotifyOfPropertyChange(nameof(User)); }
        }
    }
}
