/*
 * Handles task assignees, time logs and task-name lookups through the Easy Projects client.
 * AddAssignees creates project memberships where needed and posts assignee records. GetAssignees
 * pairs assignee rows with a caller-supplied member list. GetTimeLogs resolves each entry's user
 * name from the account's users. GetTasksNames merges open tasks with, optionally, recently
 * completed ones, filters them by the current user's settings and maps each through Mapping, using
 * cached project names; GetTasksName uses the same mapping for one task.
 */
namespace Evtalix.Services.EasyProjects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Evtalix.EasyProjects.Client;
    using Evtalix.Framework;
    using Evtalix.Model;

    using Ep = Evtalix.EasyProjects.Client.Model;
    using Task = System.Threading.Tasks.Task;

    public partial class EasyProjectsConnection : ConnectionBase, IConnection
    {
        /// <summary>
        /// Members with an empty Id are not yet on the project; they are matched to cached users,
        /// added through AddMembers, and the returned ProjectMemberIDs are assigned. Members that
        /// already have an Id are assigned directly.
        /// </summary>
        public async Task AddAssignees(int taskId, int projectId, params ProjectMember[] members)
        {
            // This is an inner join, so an empty-Id member whose UserId matches no cached user is
            // silently skipped.
            var existingMembers =
                       from m in members
                       where m.Id.IsEmptyId()
                       join usrs in await this._users on m.UserId.ToStringId() equals usrs.Id
                       select usrs;


            var membersIds = await this.AddMembers(projectId, existingMembers.ToArray());

            // Assignees are posted one at a time, each awaited before the next.
            foreach (var task in membersIds.Select(m => new Ep.TaskAssignee { TaskID = taskId, ProjectMemberID = m.ProjectMemberID }))
            {
                await this.Client.Post(task);
            }

            foreach (var task in from x in members where x.Id.IsNotEmptyId() select new Ep.TaskAssignee { TaskID = taskId, ProjectMemberID = x.Id.ToId() })
            {
                await this.Client.Post(task);
            }
        }

        /// <summary>
        /// The caller's member task runs concurrently with the assignee query, and both are awaited
        /// together before the rows are matched.
        /// </summary>
        public async Task<IList<TaskAssignee>> GetAssignees(int taskId, Task<IList<ProjectMember>> membersTask)
        {
            var assigneeQuery = this.Client.Query<Ep.TaskAssignee>()
                                   .FilterByEqual(x => x.TaskID, taskId)
                                   .Execute();
               

            await Task.WhenAll(assigneeQuery, membersTask);

            var assignee = await assigneeQuery;
            var members = await membersTask;

            return assignee.Select(it => {
                // An assignee with no matching member gets 0 ids and "???" names; SingleOrDefault
                // throws if two members share the same id.
                var pm = members.SingleOrDefault(m => m.Id == it.ProjectMemberID.ToStringId());
                return new TaskAssignee
                {
                    Id = it.TaskAssigneeID.ToStringId(),
                    TaskId = it.TaskID,
                    ProjectMemberId = it.ProjectMemberID,
                    WorkIsDone = it.WorkIsDone ?? false,
                    UserId = pm?.UserId ?? 0,
                    UserName = pm?.UserName ?? "???",
                    RoleName = pm?.RoleName ?? "???",
                    RoleId = pm?.RoleId ?? 0
                };
            }).ToList();
        }

        public Task DeleteAssignee(TaskAssignee assignee)
        {
            return this.Client.Delete<Ep.TaskAssignee>(assignee.Id);
        }

        /// <summary>
        /// Both bounds are truncated to the date and are inclusive, so a "to" value of 3:15 PM is
        /// reduced to midnight of that same day.
        /// </summary>
        public async Task<IList<TimeEntry>> GetTimeLogs(DateTime? from, DateTime? to, int? taskId = null)
        {
            var team = await this.EpAccount.GetUsers();
            var query = this.Client.Query<Ep.TimeEntry>();

            // A null or empty task id leaves the query unfiltered by task.
            if (!taskId.IsEmptyOrNullId())
            {
                query = query.FilterByEqual(x => x.TaskID, taskId);
            }

            if (from != null)
            {
                query = query.FilterBy(t => t.EntryDate, from.Value.Date, FilterOperator.GreaterOrEqual);
            }

            if (to != null)
            {
                query = query.FilterBy(t => t.EntryDate, to.Value.Date, FilterOperator.LessOrEqual);
            }
            
            var timeLogs = await query.OrderBy(x => x.EntryDate).Execute();

            // Single throws if an entry's user is missing from the team list or appears in it
            // twice.
            return timeLogs.Select(t => new TimeEntry
            {
                Id = t.TimeEntryID.ToStringId(),
                EntryDate = t.EntryDate,
                Description = t.Description,
                Billable = t.Billable,
                Duration = t.Duration,
                TaskId = t.TaskID,
                UserId = t.UserID,
                CanEditEntity = t.CanEdit,
                UserName = team.Single(u => u.Id == t.UserID.ToStringId()).Name,
            }).ToList();
        }

        /// <summary>
        /// The project-status filter applies to both queries. The second query, for completed
        /// tasks, runs only when completed tasks are shown but limited to a recent window.
        /// </summary>
        public async Task<IList<TaskNames>> GetTasksNames()
        {
            var currentUser = await this.GetCurrentUser();
            var settings = _tasksSettingsProvider.Get("GetTasksNames");
            var query = this.Client.Query<Ep.APITaskList>();

            if (!settings.IsDisplayCompletedProjects)
            {
                var closedProjectStatus = await this.GetDefaultClosedProjectStatus();
                query = query.FilterBy(x => x.Project_ProjectStatusID, closedProjectStatus.Id, FilterOperator.NotEqual);
            }
            // Cloned before the completion filter, so the completed-tasks query keeps the
            // project-status filter but not TreatAsCompleted = false.
            var closedTasksQuery = query.Clone();

            // When completed tasks are restricted to a recent window, the main query holds only
            // open tasks, and the recent completed ones come from the second query.
            if (!settings.IsDisplayCompletedTasks || settings.IsDontImportTasksEndedAgo)
            {
                query = query.FilterByEqual(t => t.TaskStatus_TreatAsCompleted, false);
            }

            var openTasksTask = query.Clone().Execute();
            Task<List<Ep.APITaskList>> closedAgoTask = null;
            
            if (settings.IsDisplayCompletedTasks && settings.IsDontImportTasksEndedAgo)
            {
                // With DontImportTasksEndedDaysAgo = 7, only tasks completed on or after midnight
                // seven days before today are included.
                var dateTime = DateTime.Today.AddDays(-settings.DontImportTasksEndedDaysAgo);
                closedAgoTask = closedTasksQuery.
                FilterBy(t => t.TaskStatus_TreatAsCompleted, true, FilterOperator.Equal)
                .FilterBy(x => x.Task_ActualCompletionDate, dateTime, FilterOperator.GreaterOrEqual)
                .Execute();

                await Task.WhenAll(openTasksTask, closedAgoTask);
            }

            var openTasks = await openTasksTask;
            var tasksEnumerable = openTasks.AsQueryable();

            if (closedAgoTask != null)
            {
                var closedTasks = await closedAgoTask;
                // Merges the completed tasks into the open ones; Union also removes entries that
                // compare as equal.
                tasksEnumerable = tasksEnumerable.Union(closedTasks);
            }

            var projects = await this.Cache.ProjectsNames.ById();

            // A task is kept if the assignment filter is off, or the current user is an assignee
            // or its creator. It must also pass the my-projects filter, which requires project
            // membership when enabled.
            var tasks = tasksEnumerable.Where(x => 
            (settings.IsDisplayOnlyAssigneedActivities == false || x.IsCurrentUserAssignee == 1 || x.TaskCreatorUser_UserID == currentUser.Id.ToId()) &&
            (settings.IsDisplayOnlyMyProjects == false || x.IsProjectMember == true)).Select<Ep.APITaskList,TaskNames>(taskList => this.Mapping(taskList, projects));
            return tasks.ToList();
        }

        public async Task<TaskNames> GetTasksName(int taskId)
        {
            var query = await this.Client.Query<Ep.APITaskList>().FilterByEqual(x => x.Task_TaskID, taskId).Execute();
            var projects = await this.Cache.ProjectsNames.ById();

            // Returns null when no task has that id.
            return query.Select(taskList => this.Mapping(taskList, projects)).FirstOrDefault();
        }

        public TaskNames Mapping(Ep.APITaskList task, IDictionary<int, ProjectNames> projects)
        {
            // A project missing from the cache leaves ProjectName null.
            projects.TryGetValue(task.Task_ProjectID, out var project);

            return new TaskNames
            {
                Id = task.Task_TaskID.ToStringId(),
                Name = task.Task_Name,
                ProjectId = task.Task_ProjectID,
                ProjectName = project?.Name,
                CreatorId = task.TaskCreatorUser_UserID,
                ParentId = task.Task_ParentID.ToStringId(),
                PriorityId = task.Task_PriorityID,
                PriorityName = task.TaskPriority_Name,
                TaskStatusId = task.Task_TaskStatusID
            };
        }

        /// <summary>
        /// Returns true when a task with exactly this name already exists under the given project
        /// and parent.
        /// </summary>
        public async Task<bool> CheckTaskName(int projectId, int? parentId, string taskName)
        {
            var query = await this.Client.Query<Ep.Task>()
                    .FilterByEqual(x => x.ProjectID, projectId)
                    .FilterByEqual(x => x.ParentID, parentId)
                    .FilterByEqual(x => x.Name, taskName)
                   .Execute();

            return query.Any();
        }


    }
}
