/*
 * Declares task operations beyond IDataService<Task>. Tasks, assignees, parent tasks, posts and
 * time logs are queried. Tasks are changed by completing them, marking them done, adding
 * assignees, attachments and messages, and posting time entries.
 */
using System;
using System.IO;
using ReactiveUI;
using Evtalix.Model;
using Evtalix.Model.Adapters;

namespace Evtalix.Services
{
    public interface ITaskService : IDataService<Task>
    {
        /// <summary>
        /// Both filters default to null, so a caller may pass neither.
        /// </summary>
        IObservable<Task> GetTasks(DateTime? from = null, int? taskId = null);

        void Complete(Task task);

        IObservable<TaskAssignee> GetAssignees(ITaskAdapter task);

        void AddAssignees(int taskId, params IUser[] members);

        void MarkAsDone(int taskId);

        int GetTaskIdByName(int projectId, string taskName);

        IObservable<TaskNames> GetParentTasksAsync(int projectId);

        IObservable<IPost> GetPosts(int id);

        IPost PostMessage(int id, string text);

        void DeletePost(IPost post);

        void AddAttachments(params TaskAttachment[] attachments);

        /// <summary>
        /// Unlike the project counterpart, this returns the stream itself, not an observable.
        /// </summary>
        Stream GetAttachmentAsStream(int taskAttachmentId);
        /// <summary>
        /// This overload also takes a task id.
        /// </summary>
        IObservable<TimeEntry> GetTimeLogs(DateTime? from, DateTime? to, int taskId);
        IObservable<TimeEntry> GetTimeLogs(DateTime? from, DateTime? to);
        void PostTimeLogs(params TimeEntry[] timeEntries);
    }
}
