using Evtalix.Model.Base;
using System;

namespace Evtalix.Model {
    /// <summary>
    ///     Defines behaviors for au attachment object.
    /// </summary>
    public interface IAttachment : IFriendlyBindObject {

        /// <summary>
        ///     Gets/sets the AttachmentId.
        /// </summary>
        string Id { get; set; }

        /// <summary>
        ///     Gets/sets the file name of the attachment.
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        ///     Gets/sets the file type of the attachment.
        /// </summary>
        string FileType { get; set; }

        /// <summary>
        ///     Gets/sets the file length of the attachment.
        /// </summary>
        long FileLength { get; set; }

        /// <summary>
        ///     Gets/sets the file contents of the attachment.
        /// </summary>
        byte[] FileContents { get; set; }

        /// <summary>
        ///     Gets/sets the file description of the attachment.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        ///     Gets/sets the link to the attachments project.
        /// </summary>
        Supportable<string> ProjectId { get; set; }

        /// <summary>
        ///     Gets/sets the link to the attachments tasks.
        /// </summary>
        Supportable<string> TaskId { get; set; }

        /// <summary>
        ///     Gets/sets the link to the attachments comment.
        /// </summary>
        Supportable<int> MessageId { get; set; }

        /// <summary>
        ///     Gets/sets the id of the user attached the file.
        /// </summary>
        int UserId { get; set; }

        /// <summary>
        ///     Gets/sets the name of the user attached the file.
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        ///     Gets/sets the post date of the attachment.
        /// </summary>
        DateTime PostDate { get; set; }
    }
}
