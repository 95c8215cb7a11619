/*
 * Binds a Redmine project id or issue id to calls on a shared client, reached as wf.lr or
 * outer.lr. ProjectScope forwards project notes, attachments, tasks and updates. ActivityScope
 * serves messages, attachments and journals from the issue object it holds in memory, and sends
 * checklist, time log, watcher and PDF calls to the server. Watchers are cached until an add or
 * remove clears the cache. UpdateActivity submits changes and then reloads the held issue.
 */
using Evtalix.Framework;
using Evtalix.Model;
using Evtalix.Redmine.Services;
using Evtalix.Redmine.SharedApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Model.ConnectionModels;
using Evtalix.Services.Models;

namespace Evtalix.Services.Redmine
{
	/// <summary>
	/// Provides access to Redmine.
	/// </summary>
	public partial class RedmineConnection : ConnectionBase, IConnection
	{
		private sealed partial class ProjectScope
		{
			internal Task PostMessage(Message note)
			{
				return wf.lr.Projects.PostMessage(projectId, note.MessageText, null);
			}

			internal bool IsOtherProject(ProjectNames project)
			{
				// Every project whose Id differs from the scoped projectId counts as other.
				return project.Id != projectId;
			}

			internal async Task<IList<Message>> GetProjectNotes()
			{
				// The awaited sequence is copied into a list so callers get an IList.
				return (await wf.lr.Projects.GetMessages(projectId)).ToList();
			}

			internal async Task<IList<Attachment>> GetProjectAttachments()
			{
				return await wf.lr.Attachments.GetProjectAttachments(projectId);
			}

			internal async Task<IList<Activity>> GetProjectActivity()
			{
				return await wf.lr.Tasks.GetTasksInProject(projectId);
			}

			internal async Task UpdateProject()
			{
				await wf.lr.Projects.Update(project);
			}
		}

		private sealed partial class ActivityScope
		{
			public RedmineActivity activity;
			public string activityId;
			public IList<User> watchersCache;
			public ActivityDetails details;
			public ag outer;

			internal Task<IList<User>> GetProjectMembers()
			{
				return outer.lr.Tasks.GetProjectMembersWithCurrentUser(activity.ProjectId);
			}

			internal Task<IList<Message>> GetMessages()
			{
				// Read from the held issue without a server call, so it shows stale data until
				// UpdateActivity reloads it.
				return Task.FromResult<IList<Message>>(activity.Messages);
			}

			internal Task AddMessage(Message message)
			{
				return outer.lr.Tasks.AddMessage(activityId, message.MessageText, message.IsPrivateNote);
			}

			internal Task<IList<Checklist>> GetChecklist()
			{
				return outer.lr.RedmineUp.GetChecklist(activityId);
			}

			internal Task<Checklist> CreateChecklist(Checklist checklist)
			{
				// Overwrites any issue id the caller set with this scope's id.
				checklist.IssueId = activityId.ToId();
				return outer.lr.RedmineUp.CreateChecklist(checklist);
			}

			internal Task<IList<Attachment>> GetAttachments()
			{
				return Task.FromResult<IList<Attachment>>(activity.Attachments);
			}

			internal Task<IList<JournalItem>> GetJournals()
			{
				return Task.FromResult<IList<JournalItem>>(activity.Journals);
			}

			internal async Task<byte[]> GetIssuePdf()
			{
				var client = await outer.lr.Plugin;
				return await client.GetIssueDetailAsPdf(activityId);
			}

			internal Task<IList<TimeEntry>> GetTimeEntries()
			{
				// Only the issue id filter is set; the two leading filters are null.
				return outer.lr.Tasks.GetTimeLogs(null, null, activityId);
			}

			internal async Task AddTimeEntry(TimeEntry entry)
			{
				entry.TaskId = activityId.ToId();
				await outer.lr.Tasks.AddTimeLog(entry);
			}

			internal async Task<IList<User>> GetWatchers()
			{
				// The first call fetches the whole issue and keeps its Watchers. If that list is
				// null, the cache stays empty and the next call fetches again.
				var watchers = watchersCache;
				if (watchers == null)
				{
					var loaded = await outer.lr.Tasks.Get(activityId);
					watchers = watchersCache = loaded.Watchers;
				}

				return watchers;
			}

			internal async Task AddWatchers(User[] watchers)
			{
				// The cache is cleared before the call, so the next read refetches even if adding
				// fails.
				watchersCache = null;
				await outer.lr.Tasks.AddWatchers(activityId, watchers);
			}

			internal async Task RemoveWatcher(User watcher)
			{
				await outer.lr.Tasks.DeleteWatchers(activityId, watcher);
				// The cache is cleared only after the delete completes, so a failed delete keeps
				// the old list.
				watchersCache = null;
			}

			internal async Task UpdateActivity()
			{
				await outer.lr.Tasks.UpdateActivity(activity, details.NewNote, details.IsPrivateNote, details.AttachsToSubmit.ToArray());
				// Reloading here refreshes the messages, attachments and journals that the
				// in-memory getters return.
				activity = await outer.lr.Tasks.Get(activity.Id);
			}
		}
	}
}
