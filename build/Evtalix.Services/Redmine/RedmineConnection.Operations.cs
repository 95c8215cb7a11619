using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.Framework;
using Evtalix.Model;
using Evtalix.Redmine.Services;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Services.Redmine
{
    public partial class RedmineConnection
    {
        /// <summary>
        /// The task screens' operations (RedmineConnection.TasksDetails): an issue, its details
        /// with what the screen reads and changes through them, and the details of a new issue.
        /// </summary>
        private sealed partial class Operations
        {
            private readonly RedmineConnection lr;

            public Operations(RedmineConnection connection)
            {
                lr = connection;
            }

            internal System.Threading.Tasks.Task<Priority> GetPriority(Priorities priorities) => ExtractPriority(priorities);

            internal System.Threading.Tasks.Task<Activity> GetActivity(int id) => Get(id.ToStringId());

            internal System.Threading.Tasks.Task<IList<Activity>> GetTasksByProject(Project project) => lr.Tasks.GetTasksInProject(project.Id);

            /// <summary>
            /// Saves the task in another project; none takes it out of its project (Redmine then
            /// keeps the project it has).
            /// </summary>
            internal System.Threading.Tasks.Task UpdateProjectIdForTask(Activity activity, string projectId)
            {
                activity.ProjectId = projectId;
                return lr.Tasks.UpdateActivity(activity);
            }

            internal async System.Threading.Tasks.Task<ActivityDetails> GetActivityDetails(int id)
            {
                var activity = await lr.Tasks.Get(id.ToStringId());
                var details = await GetMapping(activity);
                IList<User> watchers = activity.Watchers;

                details.IsNew = false;
                SetCommon(details, activity);
                var project = await lr.Projects.Get(activity.ProjectId);
                details.HasTimeTracking = project.HasTimeTracking;
                details.HasTimeTrackingActivityField = project.HasTimeTracking && lr.IsEasyRedmine;

                details.Watchers.All = async () =>
                {
                    // The watchers of the issue as last read; a change drops them, so the next call
                    // reads the issue again.
                    var list = watchers;
                    if (list == null)
                        list = watchers = (await lr.Tasks.Get(activity.Id)).Watchers;
                    return list;
                };
                details.Watchers.Add = async users =>
                {
                    watchers = null;
                    await lr.Tasks.AddWatchers(activity.Id, users);
                };
                details.Watchers.Remove = async user =>
                {
                    await lr.Tasks.DeleteWatchers(activity.Id, user);
                    watchers = null;
                };
                details.Messages.All = () => System.Threading.Tasks.Task.FromResult(activity.Messages);
                details.Attachments.All = () => System.Threading.Tasks.Task.FromResult(activity.Attachments);
                details.History = () => System.Threading.Tasks.Task.FromResult(activity.Journals);
                details.TimeLogs.All = async () => details.TimeLogs.AddAccumulates(await lr.Tasks.GetTimeLogs(null, null, activity.Id));
                details.CustomFields.Data = System.Threading.Tasks.Task.FromResult<IList<CustomField>>(activity.CustomFields);
                details.UpdateActivity = async () =>
                {
                    await lr.Tasks.UpdateActivity(activity, details.NewNote, details.IsPrivateNote, details.AttachsToSubmit.ToArray());
                    // The issue is read again, so its messages, attachments and history show the change.
                    activity = await lr.Tasks.Get(activity.Id);
                };

                return details;
            }

            /// <summary>
            /// A new issue of the first project and tracker, with the tracker's default status and
            /// the default priority; the lists follow the project and tracker the user picks.
            /// </summary>
            internal async System.Threading.Tasks.Task<ActivityDetails> GetNewActivityDetails()
            {
                var project = (await lr.Cache.ProjectsNames.All()).FirstOrDefault();
                var type = (await lr.Account.GetTaskTypes(project?.Id)).FirstOrDefault();
                var priority = await lr.Account.GetDefaultPriority();
                var activity = new Activity
                {
                    ProjectId = project?.Id,
                    ProjectName = project?.Name,
                    TaskTypeId = type?.Id,
                    TaskTypeName = type?.Name,
                    PriorityId = priority?.Id,
                    PriorityName = priority?.Name,
                    SingleAssignee = lr.AccountInfo.CurrentUser,
                    StartDate = DateTime.Today,
                    CustomFields = new List<CustomField>()
                };
                if (type != null)
                {
                    var status = await lr.AccountInfo.DefaultTaskStatus(type.Id);
                    activity.TaskStatusId = status.Id;
                    activity.TaskStatusName = status.Name;
                }

                var details = await GetMapping(activity);
                details.IsNew = true;
                SetCommon(details, activity);
                await LoadProject(details, activity);

                details.Watchers.All = () => System.Threading.Tasks.Task.FromResult<IList<User>>(details.WatchersToSubmit);
                details.TimeLogs.All = () => System.Threading.Tasks.Task.FromResult<IList<TimeEntry>>(new List<TimeEntry>());
                details.CustomFields.Data = System.Threading.Tasks.Task.FromResult<IList<CustomField>>(activity.CustomFields);
                details.CreateThisActivity = () => lr.Tasks.Insert(activity, details.AttachsToSubmit.ToArray(), details.WatchersToSubmit?.ToArray());
                details.CreateThisActivityWithAutoInserted = afterInserted =>
                    lr.Tasks.Insert(activity, details.AttachsToSubmit.ToArray(), details.WatchersToSubmit?.ToArray(), afterInserted);

                // Another project changes the trackers, versions, categories, time tracking and
                // fields; another tracker its default status, the statuses and the fields.
                activity.IfChanged(x => x.ProjectId).DoTask(async () =>
                {
                    details.AvailableTaskTypes = await lr.Account.GetTaskTypes(activity.ProjectId);
                    details.AvailableTaskCategories = await lr.Account.GetTaskCategories(activity.ProjectId);
                    await LoadProject(details, activity);
                });
                activity.IfChanged(x => x.TaskTypeId).DoTask(async () =>
                {
                    var status = await lr.AccountInfo.DefaultTaskStatus(activity.TaskTypeId);
                    activity.TaskStatusId = status.Id;
                    activity.TaskStatusName = status.Name;
                    details.AvailableTaskStatuses = await lr.Tasks.GetNewTaskStatuses(activity.ProjectId, activity.TaskStatusId, activity.TaskTypeId);
                    activity.CustomFields = (await lr.Tasks.GeIssueCustomFields(activity.ProjectId, activity.TaskTypeId)).ToList();
                    details.CustomFields.Data = System.Threading.Tasks.Task.FromResult<IList<CustomField>>(activity.CustomFields);
                });

                return details;
            }

            /// <summary>
            /// What the details of a new and of an existing issue share: watchers, assignee,
            /// messages, checklists, attachments, time logs and the PDF.
            /// </summary>
            private void SetCommon(ActivityDetails details, Activity activity)
            {
                details.AccountInfo = lr.AccountInfo;
                details.HasChecklists = lr.Metadata.ChecklistsIsSupported;
                details.IsSingleAssigneeSupported = true;
                details.SingleAssignee = new ActivityDetails.ActivitySingleAssigneeData
                {
                    Available = () => lr.Tasks.GetProjectMembersWithCurrentUser(activity.ProjectId)
                };
                details.IsWatchersSupported = true;
                details.Watchers = new ActivityDetails.ActivityWatchersData
                {
                    Available = () => lr.Tasks.GetProjectMembersWithCurrentUser(activity.ProjectId)
                };
                details.Messages = new MessagesData
                {
                    Post = x => lr.Tasks.AddMessage(activity.Id, x.MessageText, x.IsPrivateNote),
                    Remove = lr.Tasks.DeleteMessage
                };
                details.Checklists = new ChecklistData
                {
                    All = () => lr.RedmineUp.GetChecklist(activity.Id),
                    Add = x =>
                    {
                        // A checklist belongs to this issue whatever IssueId it came with.
                        x.IssueId = activity.Id.ToId();
                        return lr.RedmineUp.CreateChecklist(x);
                    },
                    Update = lr.RedmineUp.UpdateChecklist,
                    Remove = lr.RedmineUp.DeleteChecklist
                };
                // Files go up with the issue when it is saved (AttachsToSubmit).
                details.Attachments = new SubEntityData<Attachment, Activity>(activity)
                {
                    Delete = lr.Attachments.Delete
                };
                details.TimeLogs = new ActivityDetails.ActivityTimeLogsData(details)
                {
                    Insert = x =>
                    {
                        x.TaskId = activity.Id.ToId();
                        return lr.Tasks.AddTimeLog(x);
                    },
                    Delete = lr.Tasks.DeleteTimeLog
                };
                details.GetDetailsAsPdf = async () => await (await lr.Plugin).GetIssueDetailAsPdf(activity.Id);
            }

            /// <summary>
            /// The project's versions (the open ones; its default one is the new issue's),
            /// whether it tracks time, and the issue fields of the project and tracker.
            /// </summary>
            private async Task LoadProject(ActivityDetails details, Activity activity)
            {
                if (activity.ProjectId.IsEmptyId())
                    return;

                var (versions, defaultVersion) = await lr.Account.GetItemVersions(activity.ProjectId);
                details.AvailableTaskVersions = versions?.Where(x => x.IsOpen).ToList();
                activity.TaskVersionId = defaultVersion?.Id.ToNullableId();
                activity.TaskVersionName = defaultVersion?.Name;

                var project = await lr.Projects.Get(activity.ProjectId);
                details.HasTimeTracking = project.HasTimeTracking;
                details.HasTimeTrackingActivityField = project.HasTimeTracking && lr.IsEasyRedmine;

                activity.CustomFields = (await lr.Tasks.GeIssueCustomFields(activity.ProjectId, activity.TaskTypeId)).ToList();
                details.CustomFields.Data = System.Threading.Tasks.Task.FromResult<IList<CustomField>>(activity.CustomFields);
            }
        }
    }
}
