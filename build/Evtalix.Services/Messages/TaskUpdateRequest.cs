/*
 * Message carrying only the id of the task it concerns.
 */
namespace Evtalix.Services.Messages
{
    public class TaskUpdateRequest
    {
        public int TaskId { get; set; }
    }
}
