/*
 * Declares project operations beyond IDataService<Project>. Members, project lists, attachments
 * and posts are read as observable streams, while adding members, adding attachments, deleting
 * posts and posting messages are plain calls.
 */
using System;
using System.IO;
using ReactiveUI;
using Evtalix.Model;

namespace Evtalix.Services
{
    public interface IProjectService : IDataService<Project>
    {
        IObservable<ProjectMember> GetMembers(int id);

        IObservable<ProjectNames> GetProjects();

        IObservable<ProjectNames> GetMyProjects();

        IObservable<ProjectNames> GetProject(int id);

        void AddMembers(int id, params User[] users);

        void AddAttachments(params ProjectAttachment[] attachments);

        IObservable<Stream> GetAttachmentAsStream(int id);

        IObservable<IPost> GetPosts(int id);

        void DeletePost(IPost post);

        IObservable<IPost> GetAllPosts(DateTime fromDate);

        /// <summary>
        /// Returns the created post directly rather than through an observable.
        /// </summary>
        IPost PostMessage(int id, string text);
    }
}
