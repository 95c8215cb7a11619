using System;

namespace Evtalix.Model
{
    /// <summary>
    /// Attachment posted against a task, carrying the poster and post date through IPost.
    /// </summary>
    public class TaskAttachment: IPost
    {
        public int TaskAttachmentId { get; set; }

        public string FileName { get; set; }

        public string FileType { get; set; }

        /// <summary>
        /// Stored as int, so a length above int.MaxValue bytes cannot be represented here.
        /// </summary>
        public int FileLength { get; set; }

        /// <summary>
        /// It contains content of a file for uploading. It can be string or byte[] depending on Delivery Type
        /// </summary>
        public object FileContents { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Held as a string, unlike TaskId and Task.ProjectId, which are ints.
        /// </summary>
        public string ProjectId { get; set; }

        public int TaskId { get; set; }
        public Task Task { get; set; }

        public int UserId { get; set; }
        public User User { get; set; }
        public DateTime PostDate { get; set; }
        public bool IsNew { get; set; }
    }
}
