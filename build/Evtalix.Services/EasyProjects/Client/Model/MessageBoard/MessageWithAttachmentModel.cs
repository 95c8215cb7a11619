using Evtalix.EasyProjects.Client;
using System;
using System.Collections.Generic;

namespace Evtalix.Services.EasyProjects.Client.Model.MessageBoard
{
    public class MessageWithAttachmentModel
    {
        public int MessageId { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// DateString is kept alongside Date, and nothing here keeps the two in sync.
        /// </summary>
        public string DateString { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Is message unread
        /// </summary>
        public bool IsNew { get; set; }
        
        /// <summary>
        /// Identifier of user who wrote message
        /// </summary>
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string UserAvatarHash { get; set; }
        
        /// <summary>
        /// Indicates whether user who commands on task can edit message or not
        /// </summary>
        public bool CanEdit { get; set; }
        
        /// <summary>
        /// Indicates whether user who commands on task can delete message or not
        /// </summary>
        public bool CanDelete { get; set; }
        /// <summary>
        /// Files is not initialized here, so it may be null when no attachments were set.
        /// </summary>
        public IList<AttachmentModel> Files { get; set; }
        public bool CanDeleteAttachments { get; set; }
        public string EditedByName { get; set; }
        /// <summary>
        /// EditedAt is nullable, and EditedByName and EditedAtString describe the same edit.
        /// </summary>
        public DateTime? EditedAt { get; set; }
        public string EditedAtString { get; set; }
    }
}
