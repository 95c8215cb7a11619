using System.Collections.Generic;
using Evtalix.EasyProjects.Client;

namespace Evtalix.Services.EasyProjects.Client.Model.MessageBoard
{
    /// <summary>
    /// History of a task or project, holding messages and workflow events.
    /// </summary>
    public class MessageBoardModel : IRequestVerificationTokenRequired
    {
        public MessageBoardModel()
        {
            // Lists start empty rather than null, so callers can add or enumerate without null
            // checks.
            this.Messages = new List<MessageWithAttachmentModel>();
            this.Events = new List<WorkflowEventModel>();
        }

        /// <summary>
        /// List of messages in Task/Project history
        /// </summary>
        public List<MessageWithAttachmentModel> Messages { get; set; }
        /// <summary>
        /// List of workflow events in Task/Project history
        /// </summary>
        public List<WorkflowEventModel> Events { get; set; }        
        /// <summary>
        /// Identifier of task with history
        /// </summary>
        public int? TaskId { get; set; }
        /// <summary>
        /// Identifier of project with history
        /// </summary>
        public int? ProjectId { get; set; }
    }
}
