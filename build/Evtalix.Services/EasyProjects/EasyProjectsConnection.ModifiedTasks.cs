/*
 * Incrementally syncs tasks from the EasyProjects API into Activity models, starting at a
 * modification date and returning the date the next sync should start from.
 * GetTasksModifiedFromSkipTop builds a filtered task query from the stored task settings and loads
 * tasks by calendar day of LastModificationDate. It then bulk-loads task-list rows for those tasks
 * and their parents, fills the project-name and activity-name caches, and maps the results. It may
 * call itself, either to pick a start date or to move past a batch that yields nothing.
 * GetActivity loads one task the same way, for a single id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Client.Model;
using Evtalix.Framework;
using Evtalix.Framework.Settings;
using Evtalix.Model;
using ProjectNames = Evtalix.Model.ProjectNames;
using Task = System.Threading.Tasks.Task;
using NLog;

namespace Evtalix.Services.EasyProjects
{
    public partial class EasyProjectsConnection : ConnectionBase, IConnection
    {
        /// <summary>
        /// it will load all modified data. (Tasks and subtasks: task =5024, subtasks > 15000)
        /// Function have a limit - (200)  https://integration.easyproject.com/v2/#using-http-get-api
        /// </summary>
        /// <param name="dateTime">can be null. It will take the date when a lst task where modified</param>
        /// <param name="top"></param>
        /// <param name="doNotFilterStartEdge"></param>
        /// <returns>Return tasks and what should be next startTaskModificationDate for new sync</returns>
        public async Task<Tuple<IList<Activity>, DateTime?>> GetTasksModifiedFromSkipTop(DateTime? dateTime, int? top = 50, bool doNotFilterStartEdge = false)
        {
            // The current user is needed later by the "only assigned activities" filter, which
            // also accepts tasks this user created.
            var currentUser = await GetCurrentUser();

            //temporarily set simple filter - so  We do not load a lot of wrong tasks.
            var settings = _tasksSettingsProvider.Get(nameof(GetTasksModifiedFromSkipTop));

            //Fix for easy-projects my issue.
            if (dateTime.HasValue && dateTime.Value < new DateTime(1900, 1, 1))
            {
                // A date before 1900 counts as no date, so the start date is taken from the
                // earliest matching task below.
                dateTime = null;
            }

            var query = Client.Query<Evtalix.EasyProjects.Client.Model.Task>();
            if (!settings.IsDisplayCompletedTasks)
            {
                query = query.FilterRaw(Evtalix.EasyProjects.Client.Model.Task.Filter_TaskStatusCompletedFalse);
            }

            if (settings.IsDisplayCompletedTasks && settings.IsDontImportTasksEndedAgo)
            {
                // For example, with DontImportTasksEndedDaysAgo = 30 the cutoff is today minus 30
                // days. The filter below joins "completed on or after the cutoff" by OR with the
                // not-completed raw filter.
                var maxDate = DateTime.Today.AddDays(-settings.DontImportTasksEndedDaysAgo);

                query = query.FilterByOrRaw(x => x.ActualCompletionDate, maxDate, Evtalix.EasyProjects.Client.FilterOperator.GreaterOrEqual, Evtalix.EasyProjects.Client.Model.Task.Filter_TaskStatusCompletedFalse);
            }

            if (!settings.IsDisplayCompletedProjects)
            {
                query = query.FilterRaw(Evtalix.EasyProjects.Client.Model.Task.Filter_ProjectStatusCompletedFalse);
            }
            // Ascending order matters: Take(1) below must return the earliest-modified task, and
            // Take(top) must return the oldest changes first.
            query = query.OrderBy(x => x.LastModificationDate);

            //First, get date by TASK (NOT SUBTASK or SUBSUBTASK)
            if (!dateTime.HasValue)
            {
                //IF DATE CALL FIRST MODIFIED TASK.
                var firstTask = (await query.Take(1).Execute()).FirstOrDefault();
                // With no matching task at all, the current time becomes the start date. The
                // recursive call sets doNotFilterStartEdge, so tasks modified exactly at that
                // first date are kept rather than dropped.
                dateTime = firstTask?.LastModificationDate ?? DateTime.Now;
                return await GetTasksModifiedFromSkipTop(dateTime, top, true);
            }

            // Covers the whole calendar day of dateTime, from 00:00:00 to 23:59:59, with no top
            // limit. Every task from the starting day is re-read in each call.
            var exactDateQuery = query.Clone().FilterBy(x => x.LastModificationDate, dateTime.Value.Date, Evtalix.EasyProjects.Client.FilterOperator.GreaterOrEqual).FilterBy(x => x.LastModificationDate, dateTime.Value.Date.AddDays(1).AddSeconds(-1), Evtalix.EasyProjects.Client.FilterOperator.LessOrEqual);

            //First filter by Date - only Data
            var nextDaysQuery = query.Clone().FilterBy(x => x.LastModificationDate, dateTime.Value.Date.AddDays(1), Evtalix.EasyProjects.Client.FilterOperator.GreaterOrEqual);

            // Only the later days are paged by top; the starting day's query is never limited.
            if (top.HasValue)
            {
                nextDaysQuery = nextDaysQuery.Take(top.Value);
            }

            var tasks = await nextDaysQuery.Execute();

            var beginDateTask = await exactDateQuery.Execute();

            tasks.AddRange(beginDateTask);

            //All tasks will be loaded
            DateTime currentMaxTaskModificationDate = tasks.Max(x => x.LastModificationDate) ?? dateTime.Value.AddDays(1);
            // Take(top) may cut the last loaded day part way through, so every task of that day is
            // loaded again in full. If nothing was loaded, the fallback date is dateTime plus one
            // day, so that day is queried as well.
            if (currentMaxTaskModificationDate.Date != dateTime.Value.Date)  // if we need more date
            {
                var lastDayTasks = await
                    query.Clone().FilterBy(x => x.LastModificationDate, currentMaxTaskModificationDate.Date, Evtalix.EasyProjects.Client.FilterOperator.GreaterOrEqual)
                        .FilterBy(x => x.LastModificationDate, currentMaxTaskModificationDate.Date.AddDays(1).AddSeconds(-1), Evtalix.EasyProjects.Client.FilterOperator.LessOrEqual).Execute();
                tasks.AddRange(lastDayTasks);
            }

            //select only unique
            tasks = tasks.GroupBy(x => x.TaskID).Select(g => g.First())
                .ToDictionary(x => x.TaskID).Select(x => x.Value).OrderBy(x => x.LastModificationDate).ToList();

            // With nothing found, the caller gets its own dateTime back and the next sync retries
            // from the same point.
            if (tasks.Count == 0)
            {
                return new Tuple<IList<Activity>, DateTime?>(new List<Activity>(), dateTime);
            }
            // The maximum is taken before the edge filter, so the returned sync date still moves
            // forward when every task is filtered out.
            var lastRealSynDate = tasks.Max(x => x.LastModificationDate);

            //Sometimes (if skip and top intersect with edge.) we can fet some taks that has exactly the same DataRecordModified date. So we filter them.
            if (!doNotFilterStartEdge)
            {
                // Keeps only tasks strictly later than dateTime. Tasks modified exactly at the
                // start date were already returned by the previous call.
                tasks = tasks.Where(x => x.LastModificationDate > dateTime.Value).ToList();
            }

            if (tasks.Count == 0)
            {
                return new Tuple<IList<Activity>, DateTime?>(new List<Activity>(), lastRealSynDate);
            }

            //Get subtasks and sub-sub-tasks.
            var groups =
                tasks.Select(x => x.TaskID).Union(tasks.Where(x => x.ParentID.IsNotEmptyOrNullId()).Select(x => x.ParentID.Value)).Distinct().OrderBy(x => x).GroupBy(x => x / 200);

            var queries = new List<Task<List<APITaskList>>>();

            // Task and parent ids are bucketed by id / 200, and each bucket becomes one min..max
            // range query. For example, ids 5, 150 and 420 give the ranges 5..150 and 420..420.
            // Parents are included so their names can be found in the lookup later.
            foreach (var group in groups)
            {
                var min = group.Min();
                var max = group.Max();

                _logger.Trace($"key:{group.Key}, min:{min}, max: {max}");

                queries.Add(Task.Run(() => Client.Query<APITaskList>().FilterBy(x => x.Task_TaskID, min, Evtalix.EasyProjects.Client.FilterOperator.GreaterOrEqual).FilterBy(x => x.Task_TaskID, max, Evtalix.EasyProjects.Client.FilterOperator.LessOrEqual).Execute()));
            }

            // All range queries run in parallel and are awaited before their Results are read.
            await Task.WhenAll(queries);

            var taskListData = queries.SelectMany(x => x.Result);

            var activities = taskListData.ToLookup(x => x.Task_TaskID);

            var projects = await Cache.ProjectsNames.ById();

            // A project missing from the cached names causes one cache reload before any project
            // is fetched individually.
            if (tasks.Any(x => !projects.ContainsKey(x.ProjectID)))
            {
                await Cache.ProjectsNames.InvalidateCache();

                projects = await Cache.ProjectsNames.ById();
            }

            // Projects still unknown after the reload are fetched one by one in parallel and added
            // to the local dictionary under their converted id.
            var allProjectIds = tasks.Where(x => !projects.ContainsKey(x.ProjectID))
                .Select(x => x.ProjectID).Distinct();
            var projQueries = new List<Task<Evtalix.Model.Project>>();
            foreach (var noProjectTask in allProjectIds)
            {
                projQueries.Add(Task.Run(() => GetProject(noProjectTask)));
            }

            if (projQueries.Count >= 1)
            {
                await Task.WhenAll(projQueries);

                foreach (var projQuery in projQueries)
                {

                    var proj = await projQuery;
                    projects[proj.Id.ToId()] = proj;
                }
            }

            // Every loaded task-list row, parents included, is added to the activity-name cache.
            // GetActivity reads parent names from that cache.
            foreach (var task in activities)
            {
                var subtask = task.FirstOrDefault();
                if (subtask is null) continue;
                await Cache.ActivityNames.AddVal(Mapping(subtask, projects));
            }

            var users = await GetUsers();

            var customFields = await GetActivityCustomFields();

            // Tasks with no task-list row are skipped. When IsDisplayOnlyAssigneedActivities is
            // set, a task stays only if the current user is its assignee (flag 1) or its creator.
            // When IsDisplayOnlyMyProjects is set, a task stays only if the user is a project
            // member. The parent name and creator name are resolved from the lookup and the user
            // list.
            var actitives = tasks.Select(taskItem => new
            {
                taskItem,
                actList = activities[taskItem.TaskID].FirstOrDefault()
            }).Where(a => a.actList != null).Where(a =>
                !(settings.IsDisplayOnlyAssigneedActivities &&
                  !(a.actList.IsCurrentUserAssignee == 1 || a.taskItem.CreatorID == currentUser.Id.ToId()))).Where(a =>
                !settings.IsDisplayOnlyMyProjects || a.actList.IsProjectMember).Select(a => new { a.actList, a.taskItem, project = projects[a.taskItem.ProjectID] })
                .Select(a => new { a.actList, a.taskItem, a.project, parent = a.taskItem.ParentID.IsEmptyOrNullId() ? null : activities[a.taskItem.ParentID.Value].FirstOrDefault() })
                .Select(a => MapActivityData(a.actList, a.project, a.taskItem, a.parent?.Task_Name, users.FirstOrDefault(x => x.Id == a.taskItem.CreatorID.ToStringId())?.Name, customFields))
                .ToList();

            // If every task was filtered out but the sync date moved forward, the method tries
            // again from lastRealSynDate with edge filtering, so the caller gets a non-empty batch
            // or a date that no longer moves.
            if (actitives.Count == 0 && lastRealSynDate != dateTime)
            {
                return await GetTasksModifiedFromSkipTop(lastRealSynDate, top, false);
            }

            return new Tuple<IList<Activity>, DateTime?>(actitives, lastRealSynDate);
        }

        /// <summary>
        /// Loads a single task and its task-list row concurrently and maps them to an Activity.
        /// Throws EntityNotFoundException when the task has no task-list row.
        /// </summary>
        public async Task<Activity> GetActivity(int taskId)
        {
            var client = Client;

            //grab the full activity...

            var taskQuery =
                client.Get<Evtalix.EasyProjects.Client.Model.Task>(taskId);

            var taskLisDataQauery = client.Query<APITaskList>().FilterByEqual(x => x.Task_TaskID, taskId).Execute();

            await Task.WhenAll(taskQuery, taskLisDataQauery);

            var activity = await taskQuery;

            //Try to get parent from cache. if it is not available try to get it via REST.
            string parentName = null;
            if (activity.ParentID.IsNotEmptyOrNullId())
            {
                // The cached activity name is tried first; on EntityNotFoundException the parent
                // task is fetched from the API instead.
                try
                {
                    var parent = await Cache.ActivityNames.GetById(activity.ParentID.Value.ToStringId());
                    parentName = parent.Name;
                }
                catch (EntityNotFoundException)
                {
                    var parentTask = await client.Get<Evtalix.EasyProjects.Client.Model.ClientTask>(activity.ParentID.Value);
                    parentName = parentTask.Name;
                }
            }
            var taskListData = await taskLisDataQauery;

            if (taskListData.Count == 0)
            {
                throw new EntityNotFoundException();
            }

            var customFields = await GetActivityCustomFields();

            var taskListItem = taskListData.First();
            // The project is read from the project-name cache by the task-list row's project id.
            // The creator name is null when no user matches CreatorID.
            return MapActivityData(taskListItem, await Cache.ProjectsNames.GetById(taskListItem.Task_ProjectID.ToStringId()), activity, parentName, (await GetUsers()).FirstOrDefault(x => x.Id == activity.CreatorID.ToStringId())?.Name, customFields);
        }
    }
}
